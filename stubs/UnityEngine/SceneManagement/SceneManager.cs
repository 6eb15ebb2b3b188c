// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads the scenes that the host registered with Engine.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // The load happens at the end of the current frame; an unregistered name throws ArgumentException.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.RequestLoad(sceneName);
            return new AsyncOperation();
        }

        internal static void RaiseSceneLoaded(Scene scene)
        {
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null) handler(scene, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            sceneLoaded = null;
        }
    }
}
