// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): a list of callbacks invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        // Instantiate copies this list and points callbacks on cloned objects at the clones.
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }
}
