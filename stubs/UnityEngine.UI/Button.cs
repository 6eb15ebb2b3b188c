// Stand-in for UnityEngine.UI.Button (Unity engine): a Selectable that invokes onClick when submitted.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, ISubmitHandler
    {
        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
        }

        // As in Unity, a disabled, inactive or non-interactable button does not click.
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (enabled && gameObject.activeInHierarchy && interactable)
            {
                _onClick.Invoke();
            }
        }

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}
