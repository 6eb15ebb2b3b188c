// Stand-in for UnityEngine.Collision (Unity engine): collision details, seen from the receiver (no collisions are raised here).
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
    }
}
