// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity engine): the data sent with a UI event.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        // No handler here reads the event system back, so it is not kept.
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
