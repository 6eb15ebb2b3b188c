// Stand-in for UnityEngine.Physics (Unity engine): ray and sphere casts against enabled colliders, and trigger overlaps of rigidbody spheres.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Casts test each enabled collider's own shape code at the moment of the call, and Step
    /// reports overlaps only between rigidbody spheres and trigger colliders; it sends
    /// OnTriggerEnter and OnTriggerStay but never OnTriggerExit or any collision message, as Unity
    /// does.
    /// </summary>
    public static class Physics
    {
        // Ball sphere / trigger pairs that overlapped in the last step.
        static List<KeyValuePair<SphereCollider, Collider>> _pairs = new List<KeyValuePair<SphereCollider, Collider>>();

        /// <summary>
        /// Fixed at Unity's default and read-only here, whereas Unity also lets gravity be set.
        /// </summary>
        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // Closest hit among the colliders on the mask's layers (triggers included, as Unity's default).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir;
            if (!CastDirection(direction, maxDistance, out dir))
            {
                return false;
            }
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Queryable(layerMask))
            {
                RaycastHit hit;
                if (c.RayTest(origin, dir, best, out hit))
                {
                    hitInfo = hit;
                    best = hit.distance;
                    found = true;
                }
            }
            return found;
        }

        // The normalized direction of a cast; false for a zero direction or a negative (or NaN) distance.
        internal static bool CastDirection(Vector3 direction, float maxDistance, out Vector3 dir)
        {
            dir = direction.normalized;
            return !(dir.sqrMagnitude < 0.5f) && maxDistance >= 0f;
        }

        // One hit per collider touched by the sphere swept along the ray, in no particular order.
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir;
            if (!CastDirection(ray.direction, maxDistance, out dir))
            {
                return hits.ToArray();
            }
            maxDistance = Math.Min(maxDistance, 1e6f);
            foreach (Collider c in Queryable(layerMask))
            {
                RaycastHit hit;
                if (c.SweepTest(ray.origin, dir, radius, maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }

        // After each frame's LateUpdate: OnTriggerEnter / OnTriggerStay between the spheres of
        // rigidbodies and trigger colliders, sent to both objects.
        internal static void Step()
        {
            List<SphereCollider> balls = new List<SphereCollider>();
            List<Collider> triggers = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.InWorld)
                {
                    continue;
                }
                if (c.isTrigger)
                {
                    triggers.Add(c);
                }
                else if (c is SphereCollider && c.GetComponentInParent<Rigidbody>() != null)
                {
                    balls.Add((SphereCollider)c);
                }
            }

            List<KeyValuePair<SphereCollider, Collider>> now = new List<KeyValuePair<SphereCollider, Collider>>();
            foreach (SphereCollider ball in balls)
            {
                Vector3 centre = ball.WorldCenter;
                float radius = ball.WorldRadius;
                Rigidbody body = ball.GetComponentInParent<Rigidbody>();
                foreach (Collider trigger in triggers)
                {
                    // Colliders of the same object or the same body do not meet.
                    if (trigger.gameObject == ball.gameObject || trigger.GetComponentInParent<Rigidbody>() == body)
                    {
                        continue;
                    }
                    if (trigger.OverlapsSphere(centre, radius))
                    {
                        now.Add(new KeyValuePair<SphereCollider, Collider>(ball, trigger));
                    }
                }
            }

            // A pair missing from the new list is dropped with no message, whereas Unity would
            // send OnTriggerExit to both objects for it.
            List<KeyValuePair<SphereCollider, Collider>> before = _pairs;
            _pairs = now;
            foreach (KeyValuePair<SphereCollider, Collider> pair in now)
            {
                Send(pair, IndexOf(before, pair) >= 0 ? "OnTriggerStay" : "OnTriggerEnter");
            }
        }

        internal static void Reset()
        {
            _pairs = new List<KeyValuePair<SphereCollider, Collider>>();
        }

        static void Send(KeyValuePair<SphereCollider, Collider> pair, string message)
        {
            if (pair.Key != null && pair.Value != null && pair.Key.gameObject.activeInHierarchy)
            {
                Engine.SendMessageTo(pair.Key.gameObject, message, pair.Value);
            }
            if (pair.Key != null && pair.Value != null && pair.Value.gameObject.activeInHierarchy)
            {
                Engine.SendMessageTo(pair.Value.gameObject, message, pair.Key);
            }
        }

        static int IndexOf(List<KeyValuePair<SphereCollider, Collider>> pairs, KeyValuePair<SphereCollider, Collider> pair)
        {
            for (int i = 0; i < pairs.Count; i++)
            {
                if (ReferenceEquals(pairs[i].Key, pair.Key) && ReferenceEquals(pairs[i].Value, pair.Value))
                {
                    return i;
                }
            }
            return -1;
        }

        // Enabled colliders on active objects of the loaded scenes, on the mask's layers.
        static IEnumerable<Collider> Queryable(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                int layer = c.gameObject.layer;
                if (layer >= 0 && layer < 32 && ((1 << layer) & layerMask) != 0 && c.InWorld)
                {
                    yield return c;
                }
            }
        }

        // Front face normal from the winding, as Unity: normalize(Cross(b - a, c - a)).
        internal static Vector3 FaceNormal(Vector3 a, Vector3 b, Vector3 c)
        {
            return Vector3.Cross(b - a, c - a).normalized;
        }

        // Ray (dir normalized) against the front face of a triangle; back faces are not hit, as
        // with Unity's default for mesh colliders.
        internal static bool RayTriangle(Vector3 origin, Vector3 dir, Vector3 a, Vector3 b, Vector3 c, float maxDistance, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 e1 = b - a;
            Vector3 e2 = c - a;
            Vector3 n = Vector3.Cross(e1, e2);
            float det = -Vector3.Dot(dir, n);
            if (!(det > 0f))
            {
                return false;
            }
            Vector3 ao = origin - a;
            t = Vector3.Dot(ao, n) / det;
            if (t < 0f || t > maxDistance)
            {
                return false;
            }
            Vector3 q = Vector3.Cross(ao, dir);
            float u = Vector3.Dot(e2, q) / det;
            float v = -Vector3.Dot(e1, q) / det;
            if (u < 0f || v < 0f || u + v > 1f)
            {
                return false;
            }
            normal = n.normalized;
            return true;
        }

        internal static bool SphereTouchesTriangle(Vector3 centre, float radius, Vector3 a, Vector3 b, Vector3 c)
        {
            return (ClosestPointOnTriangle(centre, a, b, c) - centre).sqrMagnitude <= radius * radius;
        }

        // First touch of a sphere swept along a ray (dir normalized) with the front face of a triangle
        // that it does not touch at the start. The distance to the triangle is convex along the ray:
        // its minimum is found first, then the first distance at which it reaches the radius.
        internal static bool SweepTriangle(Vector3 origin, Vector3 dir, float radius, float maxDistance, Vector3 a, Vector3 b, Vector3 c,
            out float t, out Vector3 point, out Vector3 normal)
        {
            t = 0f;
            point = Vector3.zero;
            normal = FaceNormal(a, b, c);
            if (!(Vector3.Dot(normal, dir) < 0f))
            {
                return false;
            }
            Vector3 end = origin + dir * maxDistance;
            if (Math.Max(a.x, Math.Max(b.x, c.x)) < Math.Min(origin.x, end.x) - radius
                || Math.Min(a.x, Math.Min(b.x, c.x)) > Math.Max(origin.x, end.x) + radius
                || Math.Max(a.y, Math.Max(b.y, c.y)) < Math.Min(origin.y, end.y) - radius
                || Math.Min(a.y, Math.Min(b.y, c.y)) > Math.Max(origin.y, end.y) + radius
                || Math.Max(a.z, Math.Max(b.z, c.z)) < Math.Min(origin.z, end.z) - radius
                || Math.Min(a.z, Math.Min(b.z, c.z)) > Math.Max(origin.z, end.z) + radius)
            {
                return false;
            }

            float lo = 0f, hi = maxDistance;
            for (int i = 0; i < 50; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (SqrDistance(origin + dir * m1, a, b, c) <= SqrDistance(origin + dir * m2, a, b, c))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            float tMin = (lo + hi) * 0.5f;
            if (SqrDistance(origin + dir * tMin, a, b, c) > radius * radius)
            {
                return false;
            }

            lo = 0f;
            hi = tMin;
            for (int i = 0; i < 40; i++)
            {
                float mid = (lo + hi) * 0.5f;
                if (SqrDistance(origin + dir * mid, a, b, c) <= radius * radius)
                {
                    hi = mid;
                }
                else
                {
                    lo = mid;
                }
            }
            t = hi;
            point = ClosestPointOnTriangle(origin + dir * t, a, b, c);
            return true;
        }

        static float SqrDistance(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            return (ClosestPointOnTriangle(p, a, b, c) - p).sqrMagnitude;
        }

        // Closest point to p on triangle abc (by Voronoi regions of the corners and edges).
        internal static Vector3 ClosestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 ap = p - a;
            float d1 = Vector3.Dot(ab, ap);
            float d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f)
            {
                return a;
            }
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp);
            float d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3)
            {
                return b;
            }
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f)
            {
                return a + ab * (d1 / (d1 - d3));
            }
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp);
            float d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6)
            {
                return c;
            }
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f)
            {
                return a + ac * (d2 / (d2 - d6));
            }
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f)
            {
                return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            }
            float sum = va + vb + vc;
            if (!(sum > 0f))
            {
                return a;
            }
            return a + ab * (vb / sum) + ac * (vc / sum);
        }
    }
}
