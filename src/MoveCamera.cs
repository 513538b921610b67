using UnityEngine;

public class MoveCamera : MonoBehaviour
{
    public Transform target;
    public float turnSpeed = 4.0f;
    public float panSpeed = 4.0f;
    public float zoomSpeed = 4.0f;

    private Vector3 mouseOrigin;
    private bool isPanning;
    private bool isRotating;
    private bool isZooming;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            this.mouseOrigin = Input.mousePosition;
            this.isRotating = true;
        }
        if (Input.GetMouseButtonDown(1))
        {
            this.mouseOrigin = Input.mousePosition;
            this.isZooming = true;
        }
        if (!Input.GetMouseButton(0)) isRotating = false;
        if (!Input.GetMouseButton(1)) isPanning = false;
        if (!Input.GetMouseButton(1)) isZooming = false;
        if (isRotating)
        {
            Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition - mouseOrigin);

            transform.RotateAround(this.target.position, transform.right, -pos.y * turnSpeed);
            transform.RotateAround(this.target.position, transform.up, pos.x * turnSpeed);
        }
        if (this.isZooming)
        {
            Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition - mouseOrigin);
            Vector3 move = pos.y * this.zoomSpeed * this.transform.forward;
            this.transform.Translate(move, Space.World);
        }
    }
}
