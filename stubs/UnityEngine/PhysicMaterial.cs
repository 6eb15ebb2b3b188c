// Stand-in for UnityEngine.PhysicMaterial (Unity engine): holds the friction the scripts read.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        // Unity's default material friction.
        public float dynamicFriction { get; set; } = 0.6f;
    }
}
