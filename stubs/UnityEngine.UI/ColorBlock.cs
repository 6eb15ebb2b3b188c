// Stand-in for UnityEngine.UI.ColorBlock (Unity engine): the tint colours of a Selectable.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }
}
