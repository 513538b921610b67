using UnityEngine;

public class RotatingAsteroid : MonoBehaviour
{
    private Vector3 randomRotationAxis;
    private Transform tr;
    private float rotationStep;
    private bool visible;

    // Use this for initialization
    private void Start()
    {
        tr = transform;
        randomRotationAxis = Random.onUnitSphere;
        rotationStep = Random.value;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!visible)
            return;
        tr.RotateAround(tr.position, randomRotationAxis, rotationStep);
    }

    private void OnBecameVisible()
    {
        visible = true;
        this.enabled = true;
    }

    private void OnBecameInvisible()
    {
        visible = false;
        this.enabled = false;
    }
}
