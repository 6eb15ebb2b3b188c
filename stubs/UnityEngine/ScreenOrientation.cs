// Stand-in for UnityEngine.ScreenOrientation (Unity engine): the orientation the scripts set.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        AutoRotation = 5
    }
}
