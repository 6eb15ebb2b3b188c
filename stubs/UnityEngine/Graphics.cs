// Stand-in for UnityEngine.Graphics (Unity engine): immediate drawing, which does nothing here.
namespace UnityEngine
{
    public class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
        }
    }
}
