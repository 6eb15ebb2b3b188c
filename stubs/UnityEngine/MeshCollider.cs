// Stand-in for UnityEngine.MeshCollider (Unity engine): the triangles of a mesh, for queries and triggers.
using System;

namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        // Last world triangles and their world box, kept while the mesh data and the transform are
        // unchanged; a copy made by Instantiate builds its own.
        [NonSerialized] Mesh _cacheMesh;
        [NonSerialized] int _cacheVersion;
        [NonSerialized] Matrix4x4 _cacheMatrix;
        [NonSerialized] Vector3[] _world = new Vector3[0];
        [NonSerialized] Vector3 _min, _max;

        // World-space corners of every triangle, three entries per triangle.
        internal Vector3[] WorldTriangles()
        {
            Mesh mesh = sharedMesh;
            if (mesh == null)
            {
                _cacheMesh = null;
                _world = new Vector3[0];
                return _world;
            }
            Matrix4x4 m = transform.localToWorldMatrix;
            // A change of the mesh's Version rebuilds the triangles, so later edits to the mesh's
            // vertices or triangles reach the queries; Unity bakes the collider when sharedMesh is
            // assigned and ignores later mesh edits until it is assigned again.
            if (ReferenceEquals(mesh, _cacheMesh) && mesh.Version == _cacheVersion && SameMatrix(m, _cacheMatrix))
            {
                return _world;
            }
            Vector3[] verts = mesh.RawVertices;
            int[] tris = mesh.RawTriangles;
            _cacheMesh = mesh;
            _cacheVersion = mesh.Version;
            _cacheMatrix = m;

            Vector3[] world = new Vector3[verts.Length];
            for (int i = 0; i < verts.Length; i++)
            {
                world[i] = m.MultiplyPoint3x4(verts[i]);
            }
            int count = 0;
            Vector3[] result = new Vector3[tris.Length - tris.Length % 3];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                if (a < 0 || b < 0 || c < 0 || a >= world.Length || b >= world.Length || c >= world.Length)
                {
                    continue;
                }
                result[count++] = world[a];
                result[count++] = world[b];
                result[count++] = world[c];
            }
            System.Array.Resize(ref result, count);
            _world = result;
            _min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            _max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (Vector3 p in result)
            {
                _min = new Vector3(Mathf.Min(_min.x, p.x), Mathf.Min(_min.y, p.y), Mathf.Min(_min.z, p.z));
                _max = new Vector3(Mathf.Max(_max.x, p.x), Mathf.Max(_max.y, p.y), Mathf.Max(_max.z, p.z));
            }
            return _world;
        }

        // Whether the segment from origin along dir (normalized) for length, thickened by radius, can reach the world box.
        bool SegmentNearBox(Vector3 origin, Vector3 dir, float length, float radius)
        {
            float t0 = 0f, t1 = length;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                float d = axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z;
                float lo = (axis == 0 ? _min.x : axis == 1 ? _min.y : _min.z) - radius;
                float hi = (axis == 0 ? _max.x : axis == 1 ? _max.y : _max.z) + radius;
                if (d == 0f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float a = (lo - o) / d, b = (hi - o) / d;
                t0 = System.Math.Max(t0, System.Math.Min(a, b));
                t1 = System.Math.Min(t1, System.Math.Max(a, b));
                if (t0 > t1)
                {
                    return false;
                }
            }
            return true;
        }

        static bool SameMatrix(Matrix4x4 a, Matrix4x4 b)
        {
            for (int i = 0; i < 16; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        internal override bool RayTest(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            Vector3[] w = WorldTriangles();
            if (w.Length == 0 || !SegmentNearBox(origin, dir, maxDistance, 0f))
            {
                return false;
            }
            for (int i = 0; i < w.Length; i += 3)
            {
                float t;
                Vector3 normal;
                if (Physics.RayTriangle(origin, dir, w[i], w[i + 1], w[i + 2], best, out t, out normal))
                {
                    best = t;
                    found = true;
                    hit = new RaycastHit(origin + dir * t, normal, t, this);
                }
            }
            return found;
        }

        internal override bool SweepTest(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            Vector3[] w = WorldTriangles();
            if (w.Length == 0 || !SegmentNearBox(origin, dir, maxDistance, radius))
            {
                return false;
            }
            for (int i = 0; i < w.Length; i += 3)
            {
                if (Physics.SphereTouchesTriangle(origin, radius, w[i], w[i + 1], w[i + 2]))
                {
                    // Starts overlapping: distance 0, point zero, normal against the sweep, as in Unity.
                    hit = new RaycastHit(Vector3.zero, -dir, 0f, this);
                    return true;
                }
            }
            for (int i = 0; i < w.Length; i += 3)
            {
                float t;
                Vector3 point, normal;
                if (Physics.SweepTriangle(origin, dir, radius, best, w[i], w[i + 1], w[i + 2], out t, out point, out normal))
                {
                    best = t;
                    found = true;
                    hit = new RaycastHit(point, normal, t, this);
                }
            }
            return found;
        }

        internal override bool OverlapsSphere(Vector3 centre, float radius)
        {
            Vector3[] w = WorldTriangles();
            if (w.Length == 0 || !SegmentNearBox(centre, Vector3.up, 0f, radius))
            {
                return false;
            }
            for (int i = 0; i < w.Length; i += 3)
            {
                if (Physics.SphereTouchesTriangle(centre, radius, w[i], w[i + 1], w[i + 2]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
