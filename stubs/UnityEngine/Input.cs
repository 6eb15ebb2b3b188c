// Stand-in for UnityEngine.Input (Unity engine): mouse, touches, keys, named buttons and axes, set by the host or tests between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] held = new bool[3];
        // Edges set between frames become visible for the next frame only.
        static readonly HashSet<int> nextDown = new HashSet<int>(), nextUp = new HashSet<int>();
        static readonly HashSet<int> down = new HashSet<int>(), up = new HashSet<int>();
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static readonly HashSet<string> nextButtons = new HashSet<string>(), buttons = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; set; }

        public static void SetMousePosition(Vector3 p)
        {
            mousePosition = p;
        }

        public static void SetMouseButton(int button, bool isDown)
        {
            if (held[button] == isDown) return;
            held[button] = isDown;
            (isDown ? nextDown : nextUp).Add(button);
        }

        public static void SetTouches(params Touch[] current)
        {
            touches = current ?? new Touch[0];
        }

        public static void PressKey(KeyCode key)
        {
            nextKeys.Add(key);
        }

        public static void PressButton(string buttonName)
        {
            nextButtons.Add(buttonName);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static bool GetMouseButton(int button)
        {
            return held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up.Contains(button);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        // An unknown button is simply not pressed.
        public static bool GetButtonDown(string buttonName)
        {
            // Unity throws an ArgumentException for a button that is not set up in its input
            // settings.
            return buttons.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // The stored value comes back as set, with no smoothing, and an unknown axis gives 0;
            // Unity throws for an axis that is not set up.
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        static void Move<T>(HashSet<T> from, HashSet<T> to)
        {
            to.Clear();
            to.UnionWith(from);
            from.Clear();
        }

        internal static void BeginFrame()
        {
            Move(nextDown, down);
            Move(nextUp, up);
            Move(nextKeys, keys);
            Move(nextButtons, buttons);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            keys.Clear();
            buttons.Clear();
            mouseScrollDelta = new Vector2(0f, 0f);
        }

        internal static void Reset()
        {
            EndFrame();
            nextDown.Clear();
            nextUp.Clear();
            nextKeys.Clear();
            nextButtons.Clear();
            axes.Clear();
            touches = new Touch[0];
            held[0] = held[1] = held[2] = false;
            mousePosition = new Vector3(0f, 0f, 0f);
        }
    }
}
