// Stand-in for UnityEngine.TextAsset (Unity engine): the text of a file under Resources.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string _text;

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text { get { return _text; } }
    }
}
