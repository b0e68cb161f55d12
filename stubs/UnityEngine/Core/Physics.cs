// Stand-in for the Unity engine's physics: Physics, colliders, Rigidbody, RaycastHit (not the engine's code).
// Ray, sphere and overlap queries answer against the active colliders of the loaded scenes on the layers of the mask,
// each collider taken as its box in its object's space (a box collider's, a plain collider's bounds); hits come
// nearest first; a ray starting inside a collider does not hit it. Box queries take the given box (centre, half extents,
// orientation) against each collider's box; a box cast hits a collider it starts in at distance 0.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider?.transform; } }
    }

    public static class Physics
    {
        const int defaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = cast(origin, direction, 0, maxDistance, layerMask).FirstOrDefault();
            return hitInfo.collider != null;
        }
        /// <summary>
        /// The queryTriggerInteraction argument is ignored here and in the other queries that take
        /// it. Unity uses it to decide whether trigger colliders are hit, but these colliders have
        /// no trigger setting, so every matching collider counts.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { return cast(origin, direction, 0, maxDistance, layerMask).ToArray(); }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { return fill(cast(ray.origin, ray.direction, 0, maxDistance, layerMask), results); }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = cast(origin, direction, radius, maxDistance, defaultRaycastLayers).FirstOrDefault();
            return hitInfo.collider != null;
        }
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in colliders(layerMask))
                if (c.Sweep(center, halfExtents, orientation, direction.normalized, maxDistance, out RaycastHit hit)) hits.Add(hit);
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { return overlap(position, radius, layerMask).ToArray(); }
        // a null buffer holds nothing: the count is 0
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask) { return results == null ? 0 : fill(overlap(position, radius, layerMask), results); }
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { return overlapBox(center, halfExtents, orientation, layerMask).ToArray(); }
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask, QueryTriggerInteraction queryTriggerInteraction) { return fill(overlapBox(center, halfExtents, orientation, mask), results); }
        /// <summary>
        /// This stub does nothing with the pair or the flag, unlike Unity, which stops the two
        /// colliders from colliding with each other. No query here reads that setting anyway.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) { }
        /// <summary>
        /// This stub has an empty body, unlike Unity, which pushes pending transform changes into
        /// the physics scene. The queries here read each collider's transform directly when they
        /// run.
        /// </summary>
        public static void SyncTransforms() { }

        static IEnumerable<Collider> colliders(int layerMask)
        {
            return StandIn.Runtime.FindObjects(typeof(Collider), false).Cast<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
        }
        static IEnumerable<RaycastHit> cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in colliders(layerMask))
                if (c.Cast(origin, direction.normalized, radius, maxDistance, out RaycastHit hit)) hits.Add(hit);
            return hits.OrderBy(h => h.distance);
        }
        static IEnumerable<Collider> overlap(Vector3 position, float radius, int layerMask)
        {
            return colliders(layerMask).Select(c => new KeyValuePair<Collider, float>(c, c.Distance(position))).Where(p => p.Value <= radius).OrderBy(p => p.Value).Select(p => p.Key);
        }
        static IEnumerable<Collider> overlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            return colliders(layerMask).Where(c => c.Sweep(center, halfExtents, orientation, Vector3.zero, 0, out RaycastHit hit));
        }
        static int fill<T>(IEnumerable<T> found, T[] results)
        {
            int n = 0;
            foreach (T t in found.Take(results.Length)) results[n++] = t;
            return n;
        }
    }

    /// <summary>
    /// Collider derives from Component rather than Behaviour here, so it has no enabled flag. In
    /// Unity a collider can be disabled and the queries then skip it; here every collider on an
    /// active object on a matching layer takes part.
    /// </summary>
    public class Collider : Component
    {
        // world-space box around the collider's local shape
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                Vector3 e = local.extents;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

        // the ray (a sphere of that radius swept along it) against the box grown by the radius: the slab test in local space,
        // where the distance along the ray is the world's
        internal bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Bounds b = LocalBounds();
            Vector3 scale = transform.lossyScale;
            b.extents += new Vector3(radius / Mathf.Abs(scale.x), radius / Mathf.Abs(scale.y), radius / Mathf.Abs(scale.z));
            Vector3 o = transform.InverseTransformPoint(origin), d = transform.InverseTransformPoint(origin + direction) - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > near) { near = t1; normal = Vector3.zero; normal[i] = d[i] > 0 ? -1 : 1; }
                far = Mathf.Min(far, t2);
            }
            if (near < 0 || near > far || near > maxDistance) return false;
            hit = new RaycastHit { collider = this, point = origin + direction * near, normal = transform.TransformDirection(normal), distance = near };
            return true;
        }

        // the given box swept along the direction against this box, by separating axes (each box's faces, and the crossings
        // of their edges): on each axis the two overlap over a span of distances, and they meet where all spans do
        internal bool Sweep(Vector3 center, Vector3 halfExtents, Quaternion orientation, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Bounds b = LocalBounds();
            Vector3 scale = transform.lossyScale;
            Vector3 extents = new Vector3(b.extents.x * Mathf.Abs(scale.x), b.extents.y * Mathf.Abs(scale.y), b.extents.z * Mathf.Abs(scale.z));
            Vector3[] mine = { orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward };
            Vector3[] its = { transform.TransformDirection(Vector3.right), transform.TransformDirection(Vector3.up), transform.TransformDirection(Vector3.forward) };
            var axes = new List<Vector3>(mine.Concat(its));
            foreach (Vector3 m in mine) foreach (Vector3 n in its) axes.Add(Vector3.Cross(m, n));
            Vector3 between = transform.TransformPoint(b.center) - center, normal = -direction;
            float enter = 0, exit = maxDistance;
            foreach (Vector3 axis in axes)
            {
                if (axis.sqrMagnitude < 1e-6f) continue;
                float reach = 0;
                for (int i = 0; i < 3; i++) reach += Mathf.Abs(Vector3.Dot(mine[i], axis)) * halfExtents[i] + Mathf.Abs(Vector3.Dot(its[i], axis)) * extents[i];
                float apart = Vector3.Dot(between, axis), closing = Vector3.Dot(direction, axis);
                if (Mathf.Abs(closing) < 1e-9f)
                {
                    if (Mathf.Abs(apart) > reach) return false;
                    continue;
                }
                float t1 = (apart - reach) / closing, t2 = (apart + reach) / closing;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > enter) { enter = t1; normal = axis.normalized * (closing > 0 ? -1 : 1); }
                exit = Mathf.Min(exit, t2);
                if (enter > exit) return false;
            }
            Vector3 reached = center + direction * enter;
            Vector3 p = transform.InverseTransformPoint(reached);
            hit = new RaycastHit { collider = this, point = transform.TransformPoint(Vector3.Max(b.min, Vector3.Min(b.max, p))), normal = normal, distance = enter };
            return true;
        }

        // from the point to the nearest point of the box
        internal float Distance(Vector3 position)
        {
            Bounds b = LocalBounds();
            Vector3 p = transform.InverseTransformPoint(position);
            return Vector3.Distance(position, transform.TransformPoint(Vector3.Max(b.min, Vector3.Min(b.max, p))));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds() { return new Bounds(center, size); }
    }

    /// <summary>
    /// This Rigidbody has no members, unlike Unity's, which exposes velocity, mass, forces and
    /// more. Nothing in these queries looks at it.
    /// </summary>
    public class Rigidbody : Component { }
}
