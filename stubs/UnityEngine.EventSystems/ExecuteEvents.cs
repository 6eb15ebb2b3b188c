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

        // As in Unity: on an active target, every component of it (not its children) that implements
        // T, and is an enabled Behaviour if it is one, gets the event; true when at least one did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            List<T> handlers = new List<T>();
            foreach (T handler in target.GetComponents<T>())
            {
                Behaviour behaviour = handler as Behaviour;
                if (behaviour != null && !behaviour.enabled)
                {
                    continue;
                }
                handlers.Add(handler);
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
