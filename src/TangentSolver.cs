/*
 * Computes per-vertex tangents for a mesh from its positions, UVs and normals, and writes them to
 * mesh.tangents. Each triangle adds its UV-space s and t directions to all three of its vertices.
 * For each vertex, the summed s direction is then orthonormalized against the normal, and w
 * records the handedness taken from the summed t direction.
 */
using UnityEngine;

public class TangentSolver {
    /**
	 * Calculates tangents per vertex, to be used for bump and normal mapping.
	 */

    public static void calculateMeshTangents (Mesh mesh) {

        int[] triangles = mesh.triangles;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;
        Vector3[] normals = mesh.normals;

        //variable definitions

        int triangleCount = triangles.Length;
        int vertexCount = vertices.Length;

        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];

        Vector4[] tangents = new Vector4[vertexCount];

        for (long a = 0; a < triangleCount; a += 3) {
            long i1 = triangles[a + 0];
            long i2 = triangles[a + 1];
            long i3 = triangles[a + 2];

            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];

            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];

            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;

            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

            // Worked example: UVs (0,0), (1,0), (0,1) give s1=1, s2=0, t1=0, t2=1, so div=1 and
            // sdir is simply the edge v2-v1.
            float div = s1 * t2 - s2 * t1;
            float r = 1.0f / div;

            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

            tan1[i1] += sdir;
            tan1[i2] += sdir;
            tan1[i3] += sdir;

            tan2[i1] += tdir;
            tan2[i2] += tdir;
            tan2[i3] += tdir;
        }

        for (long a = 0; a < vertexCount; ++a) {
            Vector3 n = normals[a];
            Vector3 t = tan1[a];

            Vector3.OrthoNormalize(ref n, ref t);
            // Any component left NaN, such as from a UV triangle with zero area, is replaced by 1.
            tangents[a].x = float.IsNaN(t.x) ? 1f : t.x;
            tangents[a].y = float.IsNaN(t.y) ? 1f : t.y;
            tangents[a].z = float.IsNaN(t.z) ? 1f : t.z;

            // w is -1 when the summed t direction points against normal cross tangent, which marks
            // mirrored UVs.
            tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0F) ? -1.0F : 1.0F;
        }

        mesh.tangents = tangents;
    }
}
