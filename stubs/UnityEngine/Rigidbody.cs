// Stand-in for UnityEngine.Rigidbody (Unity engine): body state only; nothing here moves a body.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 _velocity;
        bool _sleeping;

        // Setting a non-zero velocity wakes the body, as in Unity.
        public Vector3 velocity
        {
            get { return _velocity; }
            set
            {
                _velocity = value;
                if (value.sqrMagnitude > 0f)
                {
                    _sleeping = false;
                }
            }
        }

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; }

        public bool IsSleeping()
        {
            return _sleeping;
        }

        public void Sleep()
        {
            _sleeping = true;
            _velocity = Vector3.zero;
        }

        public void WakeUp()
        {
            _sleeping = false;
        }

        // Moves at once (there is no physics step that would carry it out later).
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }
    }
}
