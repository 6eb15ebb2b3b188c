// Stand-in for UnityEngine.CanvasGroup (Unity engine): holds the alpha applied to a UI subtree.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }
    }
}
