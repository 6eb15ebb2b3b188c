// Stand-in for UnityEngine.Gizmos (Unity engine): editor drawing; keeps colour and matrix, draws nothing.
namespace UnityEngine
{
    public sealed class Gizmos
    {
        private static Matrix4x4 _matrix = Matrix4x4.identity;

        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix
        {
            get { return _matrix; }
            set { _matrix = value; }
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireMesh(Mesh mesh)
        {
        }
    }
}
