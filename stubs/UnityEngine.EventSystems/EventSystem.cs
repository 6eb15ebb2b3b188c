// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine): keeps which UI object is selected.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        // Enabled event systems, the one enabled most recently first.
        private static readonly List<EventSystem> Enabled = new List<EventSystem>();

        private GameObject _currentSelectedGameObject;

        // The enabled event system that was enabled last (null when there is none). Systems
        // destroyed without OnDisable (Engine.Reset) compare equal to null and are skipped.
        public static EventSystem current
        {
            get
            {
                Enabled.RemoveAll(e => e == null);
                return Enabled.Count > 0 ? Enabled[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return _currentSelectedGameObject; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            _currentSelectedGameObject = selected;
        }

        private void OnEnable()
        {
            Enabled.Remove(this);
            Enabled.Insert(0, this);
        }

        private void OnDisable()
        {
            Enabled.Remove(this);
        }
    }
}
