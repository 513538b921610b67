using UnityEngine;

public class GazeController : MonoBehaviour
{
    public bool Activated;
    public LayerMask gazeMask = Physics.DefaultRaycastLayers;
    public float maxDistance = 2000f;

    private IGazeActor current;

    protected void Update()
    {
        if (!Activated)
        {
            SetCurrent(null, new RaycastHit());
            return;
        }

        RaycastHit hit;
        IGazeActor actor = null;
        if (Physics.Raycast(transform.position, transform.forward, out hit, maxDistance, gazeMask.value))
            actor = hit.collider.GetComponent<IGazeActor>();
        SetCurrent(actor, hit);
    }

    protected void OnDisable()
    {
        SetCurrent(null, new RaycastHit());
    }

    private void SetCurrent(IGazeActor actor, RaycastHit hit)
    {
        if (actor == current)
            return;
        var previous = current;
        current = actor;
        if (previous != null)
            previous.OnGazeOut();
        if (actor != null)
            actor.OnGazeIn(hit);
    }
}
