// Stand-in for UnityEngine.Mesh (Unity engine): vertex and triangle arrays; getters and setters copy, as in Unity.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector4[] _tangents = new Vector4[0];
        private Vector2[] _uv = new Vector2[0];
        private int[] _triangles = new int[0];

        public Mesh()
        {
        }

        // Goes up whenever an array is set, so colliders know when to rebuild.
        internal int Version { get; private set; }

        // The arrays themselves, for colliders; they must not be changed.
        internal Vector3[] RawVertices
        {
            get { return _vertices; }
        }

        internal int[] RawTriangles
        {
            get { return _triangles; }
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = Copy(value); Version++; }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
        }

        public Vector4[] tangents
        {
            get { return (Vector4[])_tangents.Clone(); }
            set { _tangents = Copy(value); Version++; }
        }

        // A mesh without UVs gives an empty array, never null.
        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = Copy(value); Version++; }
        }

        // Setting null clears the triangles (used before replacing the vertices).
        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set { _triangles = Copy(value); Version++; }
        }

        // Each vertex normal is the normalized sum of the unit normals of the triangles that use it.
        // Front faces wind clockwise, so the face normal is Cross(b - a, c - a).
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int ia = _triangles[i];
                int ib = _triangles[i + 1];
                int ic = _triangles[i + 2];
                if (ia >= _vertices.Length || ib >= _vertices.Length || ic >= _vertices.Length)
                {
                    continue;
                }
                Vector3 a = _vertices[ia];
                Vector3 face = Vector3.Cross(_vertices[ib] - a, _vertices[ic] - a).normalized;
                sums[ia] += face;
                sums[ib] += face;
                sums[ic] += face;
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            _normals = sums;
        }

        // Bounds are not kept.
        public void RecalculateBounds()
        {
        }

        private static T[] Copy<T>(T[] source)
        {
            return source != null ? (T[])source.Clone() : new T[0];
        }
    }
}
