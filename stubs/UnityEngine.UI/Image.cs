// Stand-in for UnityEngine.UI.Image (Unity engine): holds the sprite it shows.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}
