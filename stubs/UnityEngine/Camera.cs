// Stand-in for UnityEngine.Camera (Unity engine): renders nothing; perspective projection from its transform, vertical fieldOfView and the screen size.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Unity's default near clip distance: rays from the screen start on that plane.
        private const float NearClip = 0.3f;

        private float _fieldOfView = 60f;

        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        public Color backgroundColor { get; set; }

        // x and y in [0,1] across the screen (origin bottom left); z is the distance along the
        // camera's forward.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 right;
            Vector3 up;
            Vector3 forward;
            Axes(out right, out up, out forward);
            Vector3 d = position - transform.position;
            float x = Vector3.Dot(d, right);
            float y = Vector3.Dot(d, up);
            float z = Vector3.Dot(d, forward);
            float tanHalf = TanHalfFov();
            float vx = 0.5f + 0.5f * x / (z * tanHalf * Aspect());
            float vy = 0.5f + 0.5f * y / (z * tanHalf);
            return new Vector3(vx, vy, z);
        }

        // Pixels from the bottom left of the screen; z is the distance along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // The ray through a screen pixel, starting on the near clip plane (z of pos is ignored).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 right;
            Vector3 up;
            Vector3 forward;
            Axes(out right, out up, out forward);
            float tanHalf = TanHalfFov();
            float x = (2f * pos.x / Screen.width - 1f) * tanHalf * Aspect();
            float y = (2f * pos.y / Screen.height - 1f) * tanHalf;
            Vector3 through = right * x + up * y + forward;
            return new Ray(transform.position + through * NearClip, through.normalized);
        }

        private float Aspect()
        {
            return (float)Screen.width / Screen.height;
        }

        private float TanHalfFov()
        {
            return Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        private void Axes(out Vector3 right, out Vector3 up, out Vector3 forward)
        {
            Quaternion rotation = transform.rotation;
            right = rotation * new Vector3(1f, 0f, 0f);
            up = rotation * new Vector3(0f, 1f, 0f);
            forward = rotation * new Vector3(0f, 0f, 1f);
        }
    }
}
