using UnityEngine;

public class LandingTarget : MonoBehaviour
{
    // Use this for initialization

    private void Start() { }

    // Update is called once per frame
    private void Update() { }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawCube(transform.position, Vector3.one * 0.5f);
    }
}
