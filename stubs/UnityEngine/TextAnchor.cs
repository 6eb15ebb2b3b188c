// Stand-in for UnityEngine.TextAnchor (Unity engine): text alignment values, numbered as in Unity.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        MiddleLeft = 3,
        MiddleCenter = 4
    }
}
