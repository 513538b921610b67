using System.Collections.Generic;
using UnityEngine;

public class FarAwaySpaceshipsSpawner : MonoBehaviour
{
    public List<AtmosphericSpaceship> spaceShipPrefabPool;
    private bool activated = true;
    private List<float> allowedAngles = new List<float> { 0, 90, -90, 180 };
    private float lastT = -1;
    // Use this for initialization
    protected void Start() { }

    // Update is called once per frame
    protected void Update()
    {
        if (UnityEngine.Random.value > 0.95f && Time.time - lastT > 4f)
        {
            this.SpawnShip();
            lastT = Time.time;
        }
    }

    private void SpawnShip()
    {
        var s = GameObject.Instantiate(this.spaceShipPrefabPool[Random.Range(0, spaceShipPrefabPool.Count)]) as AtmosphericSpaceship;
        s.transform.position = transform.position +
            (Vector3.forward * Random.Range(-50, 50) +
            Vector3.right * Random.Range(-50, 50));
        s.transform.rotation = Quaternion.Euler(0, allowedAngles[Random.Range(0, allowedAngles.Count)], 0);
    }
}
