// Stand-in for UnityEngine.Resources (Unity engine): assets the host registered by path, and text files under the Resources folder beside the game.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".csv", ".txt", ".bytes" };

        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
        }

        // null when nothing of type T is found; a text file is read once and then kept.
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (assets.TryGetValue(path, out asset) && asset != null) return asset as T;
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in textExtensions)
            {
                string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ext);
                if (!File.Exists(file)) continue;
                TextAsset text = new TextAsset(File.ReadAllText(file));
                text.name = Path.GetFileName(path);
                assets[path] = text;
                return text as T;
            }
            return null;
        }

        internal static void Reset()
        {
            assets.Clear();
        }
    }
}
