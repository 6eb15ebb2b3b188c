// Stand-in for UnityEngine.Collider (Unity engine): base of the colliders that physics queries and triggers test.
namespace UnityEngine
{
    public class Collider : Component
    {
        PhysicMaterial _instance;

        // Colliders have their own enabled flag; they are not Behaviours.
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }

        // The first get gives this collider its own copy of the shared material, as in Unity.
        public PhysicMaterial material
        {
            get
            {
                if (_instance == null || sharedMaterial != _instance)
                {
                    PhysicMaterial copy = new PhysicMaterial();
                    if (sharedMaterial != null)
                    {
                        copy.dynamicFriction = sharedMaterial.dynamicFriction;
                        copy.name = sharedMaterial.name + " (Instance)";
                    }
                    _instance = copy;
                    sharedMaterial = copy;
                }
                return _instance;
            }
        }

        // Casts against this collider alone, whatever its layer.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir;
            if (!InWorld || !Physics.CastDirection(ray.direction, maxDistance, out dir))
            {
                return false;
            }
            return RayTest(ray.origin, dir, maxDistance, out hitInfo);
        }

        // Enabled and on an active object.
        internal bool InWorld
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        // First hit of a ray (dir normalized) within maxDistance.
        internal virtual bool RayTest(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            return false;
        }

        // First touch of a sphere swept along a ray (dir normalized) within maxDistance.
        internal virtual bool SweepTest(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            return false;
        }

        // Whether a world-space sphere touches this collider.
        internal virtual bool OverlapsSphere(Vector3 centre, float radius)
        {
            return false;
        }
    }
}
