// Stand-in for UnityEngine.Time (Unity engine): frame times, advanced only by Engine.Frame.
namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        /// <summary>
        /// realtimeSinceStartup moves only with Advance here; in Unity it follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            deltaTime = seconds * _timeScale;
            time += deltaTime;
            realtimeSinceStartup += seconds;
        }

        internal static void Reset()
        {
            _timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
        }
    }
}
