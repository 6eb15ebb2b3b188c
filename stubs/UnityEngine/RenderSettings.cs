// Stand-in for UnityEngine.RenderSettings (Unity engine): the scene's fog colour.
namespace UnityEngine
{
    public sealed class RenderSettings : Object
    {
        private static readonly Color _fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        // Unity's default fog colour is mid grey.
        public static Color fogColor
        {
            get { return _fogColor; }
        }
    }
}
