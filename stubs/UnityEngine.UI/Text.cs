// Stand-in for UnityEngine.UI.Text (Unity engine): holds its string and font settings; preferredHeight is a plain estimate.
using System;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string _text = string.Empty;
        private int _fontSize = 14;
        private int _resizeTextMaxSize = 40;
        private TextAnchor _alignment = TextAnchor.UpperLeft;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public int fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public int resizeTextMaxSize
        {
            get { return _resizeTextMaxSize; }
            set { _resizeTextMaxSize = value; }
        }

        public TextAnchor alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }

        // No font is loaded: a glyph is taken as half the font size wide and a line as 1.15 times
        // its height; each line of the text wraps at the width of the RectTransform.
        public virtual float preferredHeight
        {
            get
            {
                if (_text.Length == 0)
                {
                    return 0f;
                }
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                float glyphWidth = _fontSize * 0.5f;
                int lines = 0;
                foreach (string line in _text.Split('\n'))
                {
                    int wrapped = width > 0f ? (int)Math.Ceiling(line.Length * glyphWidth / width) : 1;
                    lines += Math.Max(1, wrapped);
                }
                return lines * _fontSize * 1.15f;
            }
        }
    }
}
