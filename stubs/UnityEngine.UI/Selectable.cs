// Stand-in for UnityEngine.UI.Selectable (Unity engine): a UI control that the EventSystem can select, with Unity's geometric navigation.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        private bool _interactable = true;
        private Navigation _navigation = new Navigation { mode = Navigation.Mode.Automatic };
        private ColorBlock _colors = new ColorBlock { normalColor = Color.white };

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public Navigation navigation
        {
            get { return _navigation; }
            set { _navigation = value; }
        }

        public ColorBlock colors
        {
            get { return _colors; }
            set { _colors = value; }
        }

        // The target graphic: the Image on the same object.
        public Image image
        {
            get { return GetComponent<Image>(); }
        }

        public virtual void Select()
        {
            EventSystem current = EventSystem.current;
            if (current != null)
            {
                current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            return Neighbour(_navigation.selectOnLeft, Navigation.Mode.Horizontal, new Vector3(-1f, 0f, 0f));
        }

        public virtual Selectable FindSelectableOnRight()
        {
            return Neighbour(_navigation.selectOnRight, Navigation.Mode.Horizontal, new Vector3(1f, 0f, 0f));
        }

        public virtual Selectable FindSelectableOnUp()
        {
            return Neighbour(_navigation.selectOnUp, Navigation.Mode.Vertical, new Vector3(0f, 1f, 0f));
        }

        public virtual Selectable FindSelectableOnDown()
        {
            return Neighbour(_navigation.selectOnDown, Navigation.Mode.Vertical, new Vector3(0f, -1f, 0f));
        }

        // The explicit neighbour in Explicit mode; else the nearest in the direction if the mode allows that axis.
        private Selectable Neighbour(Selectable explicitTarget, Navigation.Mode axis, Vector3 localDir)
        {
            if (_navigation.mode == Navigation.Mode.Explicit)
            {
                return explicitTarget;
            }
            return (_navigation.mode & axis) != 0 ? FindSelectable(localDir) : null;
        }

        // Unity's scoring: among the other active, enabled, interactable Selectables that lie in
        // the direction (local to this object's rotation), the best has the highest
        // dot(dir, offset) / |offset|^2, i.e. the nearest and best aligned. Offsets are taken
        // between the objects' positions.
        private Selectable FindSelectable(Vector3 localDir)
        {
            Vector3 dir = (transform.rotation * localDir).normalized;
            Vector3 from = transform.position;
            float bestScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (Selectable other in FindObjectsOfType<Selectable>())
            {
                if (other == this || !other.enabled || !other.gameObject.activeInHierarchy
                    || !other._interactable || other._navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                Vector3 offset = other.transform.position - from;
                float dot = Vector3.Dot(dir, offset);
                if (dot <= 0f)
                {
                    continue;
                }
                float score = dot / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }
            return best;
        }
    }
}
