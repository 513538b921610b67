/*
 * Builds, every frame, a flat strip mesh (and optionally a collider mesh) along just the stretch
 * of the sibling CurvePath that the main camera sees horizontally. Start adds the filter, renderer
 * and collider components. Update first culls control waypoints by screen x with a temporarily
 * widened field of view. It then collects their arc-length points, trims those to the visible run,
 * and emits one quad of four vertices and two triangles per segment. U texture coordinates follow
 * arc length from the path origin, so the texture stays continuous as the visible window slides.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CurvePath))]
public class CurveMeshifizer : MonoBehaviour
{

    private CurvePath path;

    private MeshFilter mf;
    private MeshRenderer mr;
    private Mesh m;
    public Material material;
    public PhysicMaterial physicMat;

    public float colliderThickness = 2.0f;
    /// <summary>
    /// Segments shorter than this, measured in local space, are skipped without emitting a quad.
    /// </summary>
    public float vertexWeldingThreshold = 0.01f;
    /// <summary>
    /// Full strip width; each edge sits half of it to either side of the curve.
    /// </summary>
    public float meshThickness = 2.0f;
    public float uScale = 1f;
    /// <summary>
    /// Degrees added to the main camera's field of view only while culling, so points just outside
    /// the real view still count as on screen and the strip reaches past the screen edges.
    /// </summary>
    public float cullingTestingFOVEnflate=3f;

    private bool drawMesh;
    Mesh meshCollider;
    MeshCollider mc;

    public bool generateMeshCollider = true;

    // Use this for initialization
    protected void Start()
    {
        Debug.Log("Enable");
        path = GetComponent<CurvePath>();

        mf = gameObject.AddComponent<MeshFilter>();
        mr = gameObject.AddComponent<MeshRenderer>();
        m = new Mesh();

        // The collider mesh and component are created only when the flag is set at this point;
        // Update touches them under the same flag.
        if (generateMeshCollider)
        {
            meshCollider = new Mesh();
            mc = gameObject.AddComponent<MeshCollider>();
            mc.name = "railCollider";
            mc.sharedMaterial = physicMat;
        }

        if (path == null)
            return;

        if (path.wpointsReparametrized.Length > 0) drawMesh = true;
    }

    private void Update()
    {
        if (m == null) return;
        // Clearing first drops the old triangles, so assigning a shorter vertex array below is not
        // checked against stale indices.
        m.Clear();

        if (generateMeshCollider)
        {
            meshCollider.Clear();
        }

        // CALCULATE VISIBLE CONTROL POINTS

        List<NavWaypoint> visibleWaypoints = new List<NavWaypoint>();

        float originalFov = Camera.main.fieldOfView;
        Camera.main.fieldOfView += cullingTestingFOVEnflate;

        // The loop stops one short of the end because each waypoint is tested together with the
        // next. A waypoint is kept when it is on screen, or when its segment crosses in from the
        // left edge.
        for (int i = 0; i<path.wpoints.Length-1; i++)
        {
            Vector3 screenpos = Camera.main.WorldToScreenPoint(path.wpoints[i].transform.position);
            Vector3 screenpos2 = Camera.main.WorldToScreenPoint(path.wpoints[i+1].transform.position);

            // If even the first waypoint lies right of the screen, nothing is visible; because the
            // meshes were already cleared, this frame shows no strip.
            if (i==0 && screenpos.x > Screen.width)
            {
                Camera.main.fieldOfView = originalFov;
                return;
            }

            if (screenpos.x < 0 && screenpos2.x < 0)
            {
                continue;
            }

            if (screenpos.x<0 && screenpos2.x >=0)
            {
                visibleWaypoints.Add(path.wpoints[i]);
            }

            if (screenpos.x>0 && screenpos.x <=Screen.width)
            {
                visibleWaypoints.Add(path.wpoints[i]);
            }

            // The first waypoint past the right edge ends the scan and is not itself kept.
            if (screenpos.x > Screen.width)
            {
                break;
            }
        }

        // CALCULATE ALL VISIBLE REPARAMETRIZED POINTS

        List<ArcLengthWaypoint> visibleReparametrizedWaypoints = new List<ArcLengthWaypoint>();

        for (int i = 0; i < visibleWaypoints.Count; i++)
        {
            // The arc-length points of the kept waypoints are joined in waypoint order, giving one
            // run to trim.
            visibleReparametrizedWaypoints.AddRange(visibleWaypoints[i].reparametrizedPoints);
        }

        // CALCULATE VISIBLE MESH ARC LENGTH DIST FROM ORIGING
        float startingMeshDist = 0;
        int firstVisibleIndex = 0;
        List<ArcLengthWaypoint> visiblePointsCalculated = new List<ArcLengthWaypoint>();
        // Points left of the screen are dropped, except the last one before the curve enters view,
        // which is kept as an anchor so the strip starts off screen. startingMeshDist takes that
        // point's distFromOrigin so U coordinates continue from it.
        for (int i = 0; i < visibleReparametrizedWaypoints.Count - 1; i++)
        {
            Vector3 screenpos = Camera.main.WorldToScreenPoint(visibleReparametrizedWaypoints[i].position);

            if (screenpos.x < 0)
            {
                if (i == path.wpointsReparametrized.Length - 1)
                {
                    Camera.main.fieldOfView = originalFov;
                    return;
                }

                Vector3 nextScreenpos = Camera.main.WorldToScreenPoint(visibleReparametrizedWaypoints[i + 1].position);

                if (nextScreenpos.x >= 0)
                {
                    visiblePointsCalculated.Add(visibleReparametrizedWaypoints[i]);
                    // The i > 0 guard leaves the start distance at 0 when the very first point is
                    // the anchor.
                    if (i > 0) startingMeshDist = visibleReparametrizedWaypoints[i].distFromOrigin;
                }
                else
                {
                    if (i>0) startingMeshDist = visibleReparametrizedWaypoints[i].distFromOrigin;
                    firstVisibleIndex = i;
                }

            }
            else if (screenpos.x <= Screen.width)
            {
                
                visiblePointsCalculated.Add(visibleReparametrizedWaypoints[i]);
            }
            else if (screenpos.x > Screen.width)
            {
                // The first point past the right edge is kept so the last quad reaches beyond the
                // screen, then the scan ends.
                visiblePointsCalculated.Add(visibleReparametrizedWaypoints[i]);

                break;
            }
        }

        // Restoring the field of view on every exit keeps the widened value from affecting
        // rendering.
        Camera.main.fieldOfView = originalFov;

        // COMPUTE MESH

        int meshLen = visiblePointsCalculated.Count;
        // Buffers are sized per point but filled per emitted segment, which is at most meshLen -
        // 1. Unused tail entries stay zero, so their triangles all index vertex 0 and have no
        // area.
        Vector3[] vertices = new Vector3[meshLen * 4];
        Vector3[] normals = new Vector3[meshLen * 4];
        Vector2[] uv = new Vector2[meshLen * 4];
        int[] triangles = new int[meshLen * 2 * 3];

        Vector3 lastNormalRight;

        // The starting side vector comes from the direction into the first visible point.
        // Otherwise down is used, which is what the cross product gives for travel along +X: back
        // (0,0,-1) crossed with (1,0,0) is (0,-1,0).
        if (firstVisibleIndex > 0)
        {
            lastNormalRight = Vector3.Cross(Vector3.back, visibleReparametrizedWaypoints[firstVisibleIndex].position - visibleReparametrizedWaypoints[firstVisibleIndex - 1].position).normalized;
        }
        else
        {
            lastNormalRight = Vector3.down;
        }

        int idxIter = 1;
        int tLen = meshLen;

        // COLLIDER
        Vector3[] verticesCollider = new Vector3[meshLen * 4];
        Vector3[] normalsCollider = new Vector3[meshLen * 4];
        int[] trianglesCollider = new int[meshLen * 2 * 3];
        Vector3 point;
        Vector3 nextPoint;
        Vector3 normalRight;
        Vector3 normalFwd;
        int v = 0;
        int t = 0;
        float distFromOriginIter = startingMeshDist;

        while (idxIter < tLen)
        {
            // Positions are moved into this object's local space because mesh vertices are local.
            point = transform.InverseTransformPoint(visiblePointsCalculated[idxIter - 1].position);
            nextPoint = transform.InverseTransformPoint(visiblePointsCalculated[idxIter].position);

            float vertexDist = Vector3.Distance(point, nextPoint);

            // A welded segment only advances the index, so its length is not added to the U
            // distance and lastNormalRight keeps its earlier value.
            if (vertexDist < vertexWeldingThreshold)
            {
                idxIter++;
                continue;
            }

            normalRight = Vector3.Cross(Vector3.back, nextPoint - point).normalized;
            // The quad's near edge uses the previous segment's side vector, so it lands on the far
            // edge of the previous quad and consecutive quads share edges without gaps.
            vertices[v] = point + lastNormalRight * meshThickness * .5f;
            vertices[v + 1] = point - lastNormalRight * meshThickness * .5f;
            vertices[v + 2] = nextPoint + normalRight * meshThickness * .5f;
            vertices[v + 3] = nextPoint - normalRight * meshThickness * .5f;
            // For travel along +X with the side vector pointing down, this cross product is
            // (0,0,-1), so the face normal points toward -Z.
            normalFwd = Vector3.Cross(nextPoint - point, normalRight).normalized;
            normals[v] = normalFwd;
            normals[v + 1] = normalFwd;
            normals[v + 2] = normalFwd;
            normals[v + 3] = normalFwd;

            // U runs with arc length and V spans the width; with distFromOriginIter 10, a segment
            // of 0.5 and uScale 1, U goes from 10 to 10.5.
            uv[v] = new Vector2(distFromOriginIter * uScale, 0);
            uv[v + 1] = new Vector2(distFromOriginIter * uScale, 1);
            uv[v + 2] = new Vector2((distFromOriginIter + vertexDist) * uScale, 0);
            uv[v + 3] = new Vector2((distFromOriginIter + vertexDist) * uScale, 1);

            triangles[t] = v;
            triangles[t + 1] = v + 1;
            triangles[t + 2] = v + 3;

            triangles[t + 3] = v;
            triangles[t + 4] = v + 3;
            triangles[t + 5] = v + 2;

            if (generateMeshCollider)
            {
                // The collider is a wall on the minus-side edge of the strip only: that edge is
                // copied and pushed along -normalFwd by colliderThickness, so in the +X example it
                // extends toward +Z.
                verticesCollider[v + 1] = point - lastNormalRight * meshThickness * .5f;
                verticesCollider[v] = verticesCollider[v + 1] - normalFwd * colliderThickness;
                verticesCollider[v + 3] = nextPoint - normalRight * meshThickness * .5f;
                verticesCollider[v + 2] = verticesCollider[v + 3] - normalFwd * colliderThickness;

                normalsCollider[v] = normalRight;
                normalsCollider[v + 1] = normalRight;
                normalsCollider[v + 2] = normalRight;
                normalsCollider[v + 3] = normalRight;

                trianglesCollider[t] = v + 1;
                trianglesCollider[t + 1] = v;
                trianglesCollider[t + 2] = v + 2;

                trianglesCollider[t + 3] = v + 1;
                trianglesCollider[t + 4] = v + 2;
                trianglesCollider[t + 5] = v + 3;
            }

            v += 4;
            t += 6;
            idxIter++;

            lastNormalRight = normalRight;

            distFromOriginIter += vertexDist;
        }

        if (generateMeshCollider)
        {
            meshCollider.vertices = verticesCollider;
            meshCollider.normals = normalsCollider;
            meshCollider.triangles = trianglesCollider;
            meshCollider.RecalculateBounds();

            // Setting sharedMesh to null before reassigning makes the MeshCollider take up the
            // rewritten mesh rather than keep its earlier cooked data.
            mc.sharedMesh = null;
            mc.sharedMesh = meshCollider;
            mc.smoothSphereCollisions = true;
        }

        // Vertices are assigned before triangles because Unity rejects triangle indices beyond the
        // current vertex count.
        m.vertices = vertices;
        m.uv = uv;
        m.normals = normals;
        m.triangles = triangles;

        mf.sharedMesh = m;

        m.RecalculateBounds();
        mr.sharedMaterial = material;
    }
}
