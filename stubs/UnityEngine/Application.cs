// Stand-in for UnityEngine.Application (Unity engine): a running player that records URLs opened and a request to quit.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public static readonly List<string> OpenedURLs = new List<string>();

        public static bool QuitRequested { get; private set; }
        public static bool isPlaying { get { return true; } }
        public static bool isShowingSplashScreen { get { return false; } }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
        }

        public static void Quit()
        {
            QuitRequested = true;
        }

        internal static void Reset()
        {
            OpenedURLs.Clear();
            QuitRequested = false;
        }
    }
}
