// Stand-in for UnityEngine.EventSystems.AxisEventData (Unity engine): event data of a move or submit from an input axis.
namespace UnityEngine.EventSystems
{
    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
