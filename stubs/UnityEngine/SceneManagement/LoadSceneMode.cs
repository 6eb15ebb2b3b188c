// Stand-in for UnityEngine.SceneManagement.LoadSceneMode (Unity engine): how a scene was loaded (always Single here).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0
    }
}
