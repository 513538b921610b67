using UnityEngine;

public class BasePlanet : MonoBehaviour
{
    public float rotationSpeed = 2;
    private Transform tr;
    private float yRot;

    // Use this for initialization
    protected virtual void Awake()
    {
        tr = transform;
        yRot = transform.localRotation.eulerAngles.y;
    }

    protected virtual void Start() { }

    // Update is called once per frame
    protected virtual void Update()
    {
        yRot += Time.smoothDeltaTime * rotationSpeed;
        tr.localRotation = Quaternion.Euler(0, yRot, 0);
    }
}
