// Stand-in for UnityEngine.Screen (Unity engine): the screen size and density, set by the host or tests.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; }

        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static ScreenOrientation orientation { get; set; }

        internal static void Reset()
        {
            width = 1280;
            height = 720;
            dpi = 0f;
        }
    }
}
