// Stand-in for UnityEngine.Texture (Unity engine): base of textures, holding their size in pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        private int _width;
        private int _height;

        protected Texture(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public virtual int width
        {
            get { return _width; }
        }

        public virtual int height
        {
            get { return _height; }
        }
    }
}
