// Stand-in for UnityEngine.KeyCode (Unity engine): the keys that are read, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        H = 104
    }
}
