// Stand-in for UnityEngine.SpriteAlignment (Unity engine): only the type of a serialized field that nothing reads.
namespace UnityEngine
{
    public enum SpriteAlignment
    {
    }
}
