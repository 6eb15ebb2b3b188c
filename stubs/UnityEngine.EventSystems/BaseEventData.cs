// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity engine): the data sent with a UI event.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        // The event system is not kept.
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
