// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere for queries and triggers.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        // The sphere sits at the object's position.
        internal Vector3 WorldCenter
        {
            get { return transform.position; }
        }

        // The radius scaled by the largest axis of the world scale.
        internal float WorldRadius
        {
            get
            {
                Transform t = transform;
                Vector3 o = t.TransformPoint(Vector3.zero);
                float sx = (t.TransformPoint(new Vector3(1f, 0f, 0f)) - o).magnitude;
                float sy = (t.TransformPoint(new Vector3(0f, 1f, 0f)) - o).magnitude;
                float sz = (t.TransformPoint(new Vector3(0f, 0f, 1f)) - o).magnitude;
                return Mathf.Abs(radius) * Mathf.Max(sx, Mathf.Max(sy, sz));
            }
        }

        // A ray starting inside the sphere does not hit it, as in Unity.
        internal override bool RayTest(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c = WorldCenter;
            float t;
            if (!EnterDistance(origin, dir, c, WorldRadius, out t) || t <= 0f || t > maxDistance)
            {
                return false;
            }
            Vector3 p = origin + dir * t;
            hit = new RaycastHit(p, (p - c).normalized, t, this);
            return true;
        }

        // A sweep that starts overlapping gives distance 0, point zero and normal against the sweep, as in Unity.
        internal override bool SweepTest(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            float t;
            if (!EnterDistance(origin, dir, c, r + radius, out t) || t > maxDistance)
            {
                return false;
            }
            if (t <= 0f)
            {
                hit = new RaycastHit(Vector3.zero, -dir, 0f, this);
                return true;
            }
            Vector3 n = (origin + dir * t - c).normalized;
            hit = new RaycastHit(c + n * r, n, t, this);
            return true;
        }

        internal override bool OverlapsSphere(Vector3 centre, float radius)
        {
            float r = WorldRadius + radius;
            return (WorldCenter - centre).sqrMagnitude <= r * r;
        }

        // Distance along the ray where it enters sphere (c, r); 0 when it starts inside.
        static bool EnterDistance(Vector3 origin, Vector3 dir, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 oc = origin - c;
            float cc = oc.sqrMagnitude - r * r;
            if (cc <= 0f)
            {
                return true;
            }
            float b = Vector3.Dot(oc, dir);
            float disc = b * b - cc;
            if (b >= 0f || disc < 0f)
            {
                return false;
            }
            t = -b - Mathf.Sqrt(disc);
            return true;
        }
    }
}
