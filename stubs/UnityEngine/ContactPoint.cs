// Stand-in for UnityEngine.ContactPoint (Unity engine): one contact of a Collision (no collisions are raised here).
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }
}
