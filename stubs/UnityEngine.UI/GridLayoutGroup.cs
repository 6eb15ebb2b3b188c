// Stand-in for UnityEngine.UI.GridLayoutGroup (Unity engine): lays nothing out; holds its cell size.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : MonoBehaviour
    {
        private Vector2 _cellSize = new Vector2(100f, 100f);

        public Vector2 cellSize
        {
            get { return _cellSize; }
            set { _cellSize = value; }
        }
    }
}
