// Stand-in for UnityEngine.Material (Unity engine): named property values, kept in dictionaries; the shader is not kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        // An unset property reads as 0, as Unity's does for a property the shader lacks.
        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return _colors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        // Nothing is drawn here, so every pass is accepted.
        public bool SetPass(int pass)
        {
            return true;
        }
    }
}
