// Stand-in for UnityEngine.EventSystems.ISubmitHandler (Unity engine): receives the submit (press) event.
namespace UnityEngine.EventSystems
{
    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }
}
