// Stand-in for UnityEngine.EventSystems.ExecuteEvents (Unity engine): sends a UI event to the handlers on one object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static readonly EventFunction<ISubmitHandler> SubmitHandler = Submit;

        public static EventFunction<ISubmitHandler> submitHandler
        {
            get { return SubmitHandler; }
        }

        // As in Unity: every component of target (not its children) that implements T, and is an
        // active and enabled Behaviour if it is one, gets the event; true when at least one did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            List<T> handlers = new List<T>();
            foreach (Component component in target.transform.GetComponentsInChildren<Component>())
            {
                if (component.gameObject != target || !(component is T))
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !(behaviour.enabled && behaviour.gameObject.activeInHierarchy))
                {
                    continue;
                }
                handlers.Add((T)(object)component);
            }
            foreach (T handler in handlers)
            {
                functor(handler, eventData);
            }
            return handlers.Count > 0;
        }

        private static void Submit(ISubmitHandler handler, BaseEventData eventData)
        {
            handler.OnSubmit(eventData);
        }
    }
}
