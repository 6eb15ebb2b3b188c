// Stand-in for UnityEngine.Projector (Unity engine): projects nothing; holds its material and size.
namespace UnityEngine
{
    public class Projector : Behaviour
    {
        private float _orthographicSize = 10f;

        public Material material { get; set; }

        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }
    }
}
