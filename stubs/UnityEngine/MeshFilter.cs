// Stand-in for UnityEngine.MeshFilter (Unity engine): holds the mesh that the object's renderer draws.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
