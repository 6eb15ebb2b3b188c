// Stand-in for UnityEngine.UI.RawImage (Unity engine): a texture graphic; only its Graphic members are used.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
    }
}
