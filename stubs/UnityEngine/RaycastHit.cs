// Stand-in for UnityEngine.RaycastHit (Unity engine): what a physics query hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider _collider;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            _collider = collider;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public float distance { get; }
        public Collider collider { get { return _collider; } }
        /// <summary>
        /// This is always the collider's transform here, while Unity prefers the transform of the
        /// Rigidbody that was hit.
        /// </summary>
        public Transform transform { get { return _collider != null ? _collider.transform : null; } }
    }
}
