// Stand-in for UnityEngine.PlayerPrefs (Unity engine): string and int settings by key, in memory and in <folder>/prefs.txt when a folder is named.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        // Loads <folder>/prefs.txt if present; every change is written back to it.
        public static void UseFolder(string folder)
        {
            // Every key is cleared first, so the store is whichever folder was named last, whereas
            // Unity keeps a single store for the application.
            values.Clear();
            file = Path.Combine(folder, "prefs.txt");
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[0]), value = Unescape(parts[2]);
                if (parts[1] == "int") values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else values[key] = value;
            }
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        // A key holding another type reads as the default, as in Unity.
        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void DeleteKey(string key)
        {
            if (values.Remove(key)) Save();
        }

        public static void Save()
        {
            // With no folder named, settings live only in memory and are gone when the process
            // ends, whereas Unity keeps them on disk.
            if (file == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string type = pair.Value is int ? "int" : "string";
                string value = System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(Escape(pair.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, sb.ToString());
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'r' ? '\r' : n == 'n' ? '\n' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        internal static void Reset()
        {
            values.Clear();
            file = null;
        }
    }
}
