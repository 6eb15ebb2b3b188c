// Stand-in for UnityEngine.Shader (Unity engine): a named shader and the global shader keywords.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly HashSet<string> GlobalKeywords = new HashSet<string>();

        private Shader()
        {
        }

        // Nothing is compiled here: any name gives a shader object of that name.
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }

        public static void EnableKeyword(string keyword)
        {
            GlobalKeywords.Add(keyword);
        }

        public static void DisableKeyword(string keyword)
        {
            GlobalKeywords.Remove(keyword);
        }

        public static bool IsKeywordEnabled(string keyword)
        {
            return GlobalKeywords.Contains(keyword);
        }
    }
}
