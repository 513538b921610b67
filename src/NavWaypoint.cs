/*
 * Marks a waypoint on a parent CurvePath and carries obstacle, last-point and orientation flags
 * plus arc-length points for path code. Both gizmo methods draw the local right, up and forward
 * axes, each spanning twice size. They also draw a sphere at the position and four white lines
 * meeting at the forward tip as an arrowhead. The selected variant draws the right axis in yellow
 * and the sphere in red. All gizmos use alpha 0.25 when the parent path is not in edit mode.
 */
using UnityEngine;

public class NavWaypoint : MonoBehaviour
{
    public bool haveObstacle;
    public bool isLastOne;

    public ArcLengthWaypoint[] reparametrizedPoints;
    public CurvePath parentNode;
    public bool overrideOrientation;
    
    /// <summary>
    /// Half-length of each drawn axis. The default 15.25 gives axes 30.5 long and an arrowhead base
    /// 7.625 forward.
    /// </summary>
    public float size = 15.25f;

    void OnDrawGizmos()
    {
        // Precondition: the parent transform must carry a CurvePath component.
        CurvePath s = transform.parent.GetComponent<CurvePath>();
        float alpha = 1;

        if (!s.editMode)
        {
            alpha = 0.25f;
        }

        var trans = transform;

        var halfSize = size / 2f;
        Gizmos.color = Color.red.CloneWithAlpha(alpha);
        Gizmos.DrawLine(trans.position + trans.right * -size, trans.position + trans.right * size);
        Gizmos.color = Color.green.CloneWithAlpha(alpha);
        Gizmos.DrawLine(trans.position + trans.up * -size, trans.position + trans.up * size);
        Gizmos.color = Color.blue.CloneWithAlpha(alpha);
        Gizmos.DrawLine(trans.position + trans.forward * -size, trans.position + trans.forward * size);

        // The object named "wp0" gets a sphere twice as large: with size 15.25, the radius is
        // 0.7625 instead of 0.38125. The sphere uses the blue set just above.
        Gizmos.DrawSphere(trans.position, name != "wp0" ? halfSize*.05f : halfSize*.1f);
        
        Gizmos.color = Color.white.CloneWithAlpha(alpha);
        // Each line runs from a point halfSize forward and halfSize off-axis to the forward tip,
        // forming a four-sided arrowhead along forward.
        Gizmos.DrawLine(trans.position + trans.forward * halfSize + trans.up * halfSize, trans.position + trans.forward * size);
        Gizmos.DrawLine(trans.position + trans.forward * halfSize - trans.up * halfSize, trans.position + trans.forward * size);
        Gizmos.DrawLine(trans.position + trans.forward * halfSize + trans.right * halfSize, trans.position + trans.forward * size);
        Gizmos.DrawLine(trans.position + trans.forward * halfSize - trans.right * halfSize, trans.position + trans.forward * size);
    }

    void OnDrawGizmosSelected()
    {
        CurvePath s = transform.parent.GetComponent<CurvePath>();
        float alpha = 1;

        if (!s.editMode)
        {
            alpha = 0.25f;
        }

        var trans = transform;

        var halfSize = size / 2f;
        Gizmos.color = Color.yellow.CloneWithAlpha(alpha);
        Gizmos.DrawLine(trans.position + trans.right * -size, trans.position + trans.right * size);
        Gizmos.color = Color.green.CloneWithAlpha(alpha);
        Gizmos.DrawLine(trans.position + trans.up * -size, trans.position + trans.up * size);
        Gizmos.color = Color.blue.CloneWithAlpha(alpha);
        Gizmos.DrawLine(trans.position + trans.forward * -size, trans.position + trans.forward * size);

        Gizmos.color = Color.red.CloneWithAlpha(alpha);
        Gizmos.DrawSphere(trans.position, halfSize*.1f);
        Gizmos.color = Color.white.CloneWithAlpha(alpha);
        Gizmos.DrawLine(trans.position + trans.forward * halfSize + trans.up * halfSize, trans.position + trans.forward * size);
        Gizmos.DrawLine(trans.position + trans.forward * halfSize - trans.up * halfSize, trans.position + trans.forward * size);
        Gizmos.DrawLine(trans.position + trans.forward * halfSize + trans.right * halfSize, trans.position + trans.forward * size);
        Gizmos.DrawLine(trans.position + trans.forward * halfSize - trans.right * halfSize, trans.position + trans.forward * size);
    }
}
