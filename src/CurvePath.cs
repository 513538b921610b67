/*
 * Turns the child NavWaypoint objects into a Hermite curve, keeps an arc-length resampled copy of
 * it, draws both, and answers nearest-point queries on it. initPath rebuilds wpoints from the
 * children in sibling order and aims each one at the next, so its forward axis becomes the curve
 * tangent. It then asks CurveMath for the resampled points, and runs on Awake, on OnEnable, and on
 * every gizmo pass while editMode is set. DrawPath copies the resampled points into a
 * LineRenderer. GetNearestPointOnCurve narrows the search to the nearest control waypoint before
 * comparing individual resampled points.
 */
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class CurvePath : MonoBehaviour {

    public NavWaypoint[] wpoints;

    public ArcLengthWaypoint[] wpointsReparametrized;

    public int id;
    public float offset;

    public bool editMode;

    public float trackLength;

    public bool showCurveSubPoints;
    LineRenderer lineRenderer;

    [Header("Curve Properties")]
    public float hermiteCurvaturePower = 10f;
    public float euclidianMaxPerReparametrizedPoint = 0.5f;
    public float precisionTimeStep = 128;
    public int CURVE_RESOLUTION = 16;
    public bool closedCurve = true;

    void Awake()
    {
        initPath();
    }

    void OnEnable()
    {
        initPath();
        DrawPath();
    }

    void initPath()
    {
        lineRenderer = GetComponent<LineRenderer>();

        wpoints = new NavWaypoint[transform.childCount];

        for (int i = 0; i < transform.childCount; ++i)
        {
            // Every child must carry a NavWaypoint; its name is rewritten to its index, so wp0 is
            // the first child.
            wpoints[i] = transform.GetChild(i).GetComponent<NavWaypoint>();

            wpoints[i].name = "wp" + i;
        }

        if (wpoints.Length > 1)
        {
            for (int i = 0; i< wpoints.Length; i++)
            {
                // Unless overridden, a waypoint looks at the next one. The last has no next, so it
                // copies the previous rotation. The forward axes set here are the tangents the
                // editor preview scales by hermiteCurvaturePower.
                if (!wpoints[i].overrideOrientation)
                {
                    if (i < wpoints.Length - 1)
                    {
                        wpoints[i].transform.LookAt(wpoints[i + 1].transform.position);
                    }
                    else
                    {
                        wpoints[i].transform.rotation = wpoints[i - 1].transform.rotation;
                    }
                }
            }
        }

        // The result replaces the resampled array that DrawPath, the gizmos, the offset lookup in
        // GetNearestPointOnCurve and the mesh builder read.
        wpointsReparametrized = CurveMath.reparametrizeHermite(this, euclidianMaxPerReparametrizedPoint, precisionTimeStep);
    }


    void DrawPath()
    {
        // Needs a LineRenderer on this object; its position count is reset to the resampled array
        // length on each call.
        lineRenderer.positionCount = wpointsReparametrized.Length;

        for (int i = 0; i < wpointsReparametrized.Length; ++i)
            lineRenderer.SetPosition(i, wpointsReparametrized[i].position);
    }

    protected void ClearPath()
    {
        // Children are destroyed from the last index down so the remaining indices stay valid
        // while the hierarchy shrinks.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        if (wpointsReparametrized.Length > 0)
        {
            for (int i = 0; i < wpointsReparametrized.Length - 1; i++)
            {
                wpointsReparametrized[i] = null;
            }
        }

        wpointsReparametrized = null;
    }

    void OnDrawGizmos()
    {
        // Outside edit mode the curve is drawn with reduced alpha.
        Gizmos.color = editMode ? Color.grey : Color.grey.CloneWithAlpha(.25f);

        if (editMode)
        {
            // While editing, the path is rebuilt on every gizmo pass, so moving a waypoint in the
            // scene updates the curve, the line and the snapped objects at once.
            initPath();
        }

        drawCurvesIDE();

        DrawPath();

        if (editMode)
        {
            UpdateTrackObjects();
        }

    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = editMode ? Color.green.CloneWithAlpha(0.5f) : Color.green.CloneWithAlpha(0.25f);

        if (editMode)
        {
            initPath();
        }

        drawCurvesIDE();

        DrawPath();

        if (editMode)
        {
            UpdateTrackObjects();
        }
    }

    private void UpdateTrackObjects()
    {
        // FindObjectsOfType scans the whole scene on each call. Only objects with
        // AlignToNearestPointOnTrack are moved, onto the nearest resampled point and facing along
        // its forward.
        TrackObject[] trackObjects = FindObjectsOfType<TrackObject>();
        for (int i=0;i<trackObjects.Length;i++)
        {
            TrackObject o = trackObjects[i];
            if (o.AlignToNearestPointOnTrack)
            {
                ArcLengthWaypoint nearestPoint = GetNearestPointOnCurve(o.transform.position);

                if (nearestPoint != null)
                {
                    o.transform.position = nearestPoint.position;
                    o.transform.forward = nearestPoint.forward;
                }
            }
        }
    }

    void drawCurvesIDE()
    {
        // Nothing is drawn in play mode, including the sub-point cubes below.
        if (Application.isPlaying) return;

        // With CURVE_RESOLUTION 16 the step is 0.0625. The inner loop samples t at 17 values from
        // 0 to 1 and draws 16 lines, since the first sample only seeds oldp.
        float step = 1f / CURVE_RESOLUTION;

        if (wpoints.Length > 1)
        {
            int curvelen = wpoints.Length;

            // A closed curve gets one extra segment, and the modulo wraps its end to the first
            // waypoint: with 4 waypoints, i runs 0 to 3 and i = 3 pairs with 0.
            if (closedCurve)
                curvelen++;

            // curva
            for (int i = 0; i < curvelen - 1; ++i)
            {

                int nexti = i + 1;
                nexti %= wpoints.Length;

                Vector3 p = wpoints[i].transform.position;
                Vector3 v = wpoints[nexti].transform.position;

                // Tangents at both ends are the waypoints' forward axes scaled by
                // hermiteCurvaturePower, so a larger value makes each segment bulge further.
                Vector3 ht1 = wpoints[i].transform.forward * hermiteCurvaturePower;
                Vector3 ht2 = wpoints[nexti].transform.forward * hermiteCurvaturePower;

                Vector3 newp = p;
                Vector3 oldp = p;

                float t = 0;
                for (int j = 0; j <= CURVE_RESOLUTION; ++j)
                {
                    newp = CurveMath.hermiteInterpolationAtT(p, v, ht1, ht2, t);

                    // DIBUIX
                    if (j != 0) Gizmos.DrawLine(oldp, newp);

                    oldp = newp;
                    t += step;
                }
            }

            for (int i = 1; i < wpointsReparametrized.Length; i++)
            {
                ArcLengthWaypoint p0 = wpointsReparametrized[i - 1];
                ArcLengthWaypoint p1 = wpointsReparametrized[i];

                Gizmos.DrawLine(p0.position, p1.position);
            }
        }

        if (showCurveSubPoints)
        {
            // sub punts curva
            Gizmos.color = Color.red;
            if (wpointsReparametrized.Length > 0)
            {
                // Every resampled point except the last gets a cube.
                for (int k = 0; k < wpointsReparametrized.Length - 1; ++k)
                {
                    var p0 = wpointsReparametrized[k];
                    Gizmos.DrawWireCube(p0.position, Vector3.one * .35f);
                }
            }
        }

    }

    public ArcLengthWaypoint GetNextPoint(ArcLengthWaypoint p)
    {
        return GetNearestPointOnCurve(p.position, 1);
    }

    public ArcLengthWaypoint GetNearestPointOnCurve(Vector3 pos, int offset = 0)
    {
        float mindist = float.MaxValue;
        // The index stays -1 when there are no waypoints, which is reported as an error and
        // returns null.
        int nearestWayPoint = -1;
        for (int i = 0; i < wpoints.Length; ++i)
        {
            NavWaypoint curWay = wpoints[i];
            float dist = (pos - curWay.transform.position).magnitude;

            if (dist < mindist)
            {
                mindist = dist;
                nearestWayPoint = i;
            }
        }

        if (nearestWayPoint != -1)
        {
            List<ArcLengthWaypoint> candidates = new List<ArcLengthWaypoint>();

            // Candidates are the points stored on the nearest waypoint and on the one before it,
            // wrapping to the last waypoint when the nearest is the first.
            if (nearestWayPoint > 0)
            {
                candidates.AddRange(wpoints[nearestWayPoint - 1].reparametrizedPoints);
            }
            else
            {
                candidates.AddRange(wpoints[wpoints.Length - 1].reparametrizedPoints);
            }

            candidates.AddRange(wpoints[nearestWayPoint].reparametrizedPoints);

            mindist = float.MaxValue;
            ArcLengthWaypoint nearestPoint = null;
            int nearestIdx = 0;

            for (int i=0;i<candidates.Count;i++)
            {
                ArcLengthWaypoint candidate = candidates[i];

                float dist = (pos - candidate.position).magnitude;

                if (dist<mindist)
                {
                    mindist = dist;
                    nearestPoint = candidate;
                    nearestIdx = i;
                }
            }

            if (nearestPoint != null)
            {
                if (offset == 0)
                {
                    return nearestPoint;
                }
                else
                {
                    // A non-zero offset steps through the whole resampled array by the point's id
                    // and wraps at the end: with 200 points, id 199 and offset 1 give index 0.
                    // GetNextPoint uses this with offset 1.
                    return wpointsReparametrized[(nearestPoint.id + offset) % wpointsReparametrized.Length];
                }
            }
            else
            {
                Debug.LogError("CurvePath::GetNearestPointOnCurve : nearest ArcLengthWaypoint (reparametrized) not found");

                return null;
            }
        }
        else
        {
            Debug.LogError("CurvePath::GetNearestPointOnCurve : nearest NavWaypoint not found");

            return null;
        }
    }

}
