using UnityEngine;

public class BaseRing : MonoBehaviour
{
    public float SpeedBoost = 3;
    public float BoostFriction = 0.99f;
    public RingType ringType;
    private bool visible;
    private Transform tr;
    private float angle;

    protected void Awake()
    {
        tr = transform;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != 10)
        {
            return;
        }

        GameManager.Instance.PlayerManager.ReportRingPassed(this);
        GameManager.Instance.PlayerManager.DoSpeedBoost(SpeedBoost, BoostFriction);

        GameObject.Destroy(gameObject);
    }

    // Update is called once per frame
    protected void Update()
    {
        if (!visible)
            return;
        tr.RotateAround(tr.position, tr.forward, 0.1f);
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

    protected void OnDrawGizmos()
    {
    }
}
