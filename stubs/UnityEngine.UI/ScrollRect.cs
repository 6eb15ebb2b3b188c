// Stand-in for UnityEngine.UI.ScrollRect (Unity engine): scrolls nothing; holds its movement type and velocity.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        private MovementType _movementType = MovementType.Elastic;

        public MovementType movementType
        {
            get { return _movementType; }
            set { _movementType = value; }
        }

        public Vector2 velocity { get; set; }

        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1
        }
    }
}
