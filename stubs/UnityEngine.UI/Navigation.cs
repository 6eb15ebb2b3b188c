// Stand-in for UnityEngine.UI.Navigation (Unity engine): how a Selectable passes the selection on.
using System;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public Mode mode { get; set; }

        public Selectable selectOnUp { get; set; }

        public Selectable selectOnDown { get; set; }

        public Selectable selectOnLeft { get; set; }

        public Selectable selectOnRight { get; set; }

        // Flag values as in Unity: Automatic includes Horizontal and Vertical.
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }
    }
}
