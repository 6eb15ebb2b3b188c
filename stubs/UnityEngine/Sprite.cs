// Stand-in for UnityEngine.Sprite (Unity engine): an image asset; the scripts only hold and compare references.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }
}
