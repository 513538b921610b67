// Stand-in of Unity's physics (colliders, rigidbodies, raycasts, trigger and collision messages): plain replacement, Unity can't run here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object { }

    public enum ForceMode { Impulse }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }
        internal override void OnAttach() => Physics.colliders.Add(this);
        internal override void OnDetach() => Physics.colliders.Remove(this);
        internal bool Live => enabled && !(this is MeshCollider) && go.activeInHierarchy && !go.IsAsset;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    // Takes the track's mesh; it collides with nothing here.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool smoothSphereCollisions { get; set; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += force / mass;
        }
        internal override void OnAttach() => Physics.bodies.Add(this);
        internal override void OnDetach() => Physics.bodies.Remove(this);
    }

    // What the receiver of OnCollisionEnter hit: the other side.
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        // Nearest sphere or box hit; a ray starting inside a collider doesn't hit it (as in Unity).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in colliders.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d = RayDistance(c, origin, dir);
                if (d >= 0 && d <= best)
                {
                    best = d;
                    found = true;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return found;
        }

        static float RayDistance(Collider c, Vector3 o, Vector3 dir)
        {
            if (c is SphereCollider s)
            {
                Vector3 oc = o - s.WorldCenter;
                float r = s.WorldRadius, b = Vector3.Dot(oc, dir), cc = oc.sqrMagnitude - r * r;
                if (cc <= 0) return -1;
                float disc = b * b - cc;
                return disc < 0 || b > 0 ? -1 : -b - Mathf.Sqrt(disc);
            }
            if (c is BoxCollider box)
            {
                // Slab test in the box's local space; the ray parameter stays the world distance.
                var t = c.transform;
                Vector3 lo = t.InverseTransformPoint(o), ld = t.InverseTransformPoint(o + dir) - lo;
                Vector3 min = box.center - box.size * 0.5f, max = box.center + box.size * 0.5f;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Abs(ld[i]) < 1e-9f)
                    {
                        if (lo[i] < min[i] || lo[i] > max[i]) return -1;
                        continue;
                    }
                    float t1 = (min[i] - lo[i]) / ld[i], t2 = (max[i] - lo[i]) / ld[i];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                return near > far || near < 0 ? -1 : near;
            }
            return -1;
        }

        // Each frame: bodies move by their velocity, then overlapping pairs (one side with a Rigidbody) get
        // OnTriggerEnter/OnTriggerExit (either side a trigger) or OnCollisionEnter, on both objects.
        internal static void Simulate(float dt)
        {
            foreach (var rb in bodies.ToArray())
                if (!rb.isKinematic && rb.velocity.sqrMagnitude > 0 && rb.gameObject.activeInHierarchy && !rb.gameObject.IsAsset)
                    rb.transform.position += rb.velocity * dt;

            var live = colliders.Where(c => c.Live).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                }
            var entered = now.Where(p => !contacts.Contains(p)).ToArray();
            var left = contacts.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToArray();
            contacts = now;
            foreach (var (a, b) in entered)
            {
                if (a.isTrigger || b.isTrigger) { Tell(a, "OnTriggerEnter", b); Tell(b, "OnTriggerEnter", a); }
                else { Tell(a, "OnCollisionEnter", new Collision { collider = b }); Tell(b, "OnCollisionEnter", new Collision { collider = a }); }
            }
            foreach (var (a, b) in left)
                if (a.isTrigger || b.isTrigger) { Tell(a, "OnTriggerExit", b); Tell(b, "OnTriggerExit", a); }
        }

        // To the collider's object, and to its rigidbody's object when that is another one.
        static void Tell(Collider receiver, string message, object arg)
        {
            var targets = new List<GameObject> { receiver.gameObject };
            var rb = receiver.attachedRigidbody;
            if (rb != null && rb.gameObject != receiver.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var c in go.components.ToArray())
                    if (!go.destroyed && go.activeInHierarchy) Host.Send(c, message, arg);
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return Vector3.Distance(sa.WorldCenter, sb.WorldCenter) <= sa.WorldRadius + sb.WorldRadius;
            if (a is SphereCollider s1 && b is BoxCollider b1) return SphereBox(s1, b1);
            if (a is BoxCollider b2 && b is SphereCollider s2) return SphereBox(s2, b2);
            return false;
        }

        static bool SphereBox(SphereCollider s, BoxCollider box)
        {
            var t = box.transform;
            Vector3 c = s.WorldCenter, local = t.InverseTransformPoint(c), min = box.center - box.size * 0.5f, max = box.center + box.size * 0.5f;
            var closest = new Vector3(Mathf.Clamp(local.x, min.x, max.x), Mathf.Clamp(local.y, min.y, max.y), Mathf.Clamp(local.z, min.z, max.z));
            return Vector3.Distance(t.TransformPoint(closest), c) <= s.WorldRadius;
        }
    }
}
