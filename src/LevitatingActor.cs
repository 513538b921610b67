using UnityEngine;

public class LevitatingActor : MonoBehaviour
{
    public float levitationPower = 1;
    private Vector3 oPos;
    private Transform tr;
    private float randomT;
    // Use this for initialization
    private void Start()
    {
        tr = transform;
        oPos = tr.position;
        randomT = Random.value * Mathf.PI;
    }

    // Update is called once per frame
    private void Update()
    {
        tr.position = oPos + Vector3.up * Mathf.Cos(Time.time + randomT) * levitationPower;
    }
}
