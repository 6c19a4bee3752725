// Stand-in for Unity's PlayerPrefs (UnityEngine): keys and values in PlayerPrefs.txt under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Saved key/value pairs. The file "PlayerPrefs.txt" in Application.persistentDataPath is read at
    /// first use and written on Save and on every change; one line per key: type, key, value,
    /// separated by tabs (the key escaped).
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";

        static Dictionary<string, object> _values;
        static string _loadedFrom;

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static float GetFloat(string key)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float ? (float)value : 0f;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        /// <summary>Writes every key to the file.</summary>
        static void Save()
        {
            Dictionary<string, object> values = Values;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> item in values)
            {
                string type;
                string text;
                if (item.Value is int)
                {
                    type = "int";
                    text = ((int)item.Value).ToString(CultureInfo.InvariantCulture);
                }
                else if (item.Value is float)
                {
                    type = "float";
                    text = ((float)item.Value).ToString("R", CultureInfo.InvariantCulture);
                }
                else
                {
                    continue;
                }
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(item.Key)).Append('\t').Append(text).Append('\n');
            }
            File.WriteAllText(_loadedFrom, sb.ToString());
        }

        /// <summary>Drops what is in memory so that the next use reads the file again (FrameLoop.Reset).</summary>
        internal static void Forget()
        {
            _values = null;
            _loadedFrom = null;
        }

        /// <summary>The values, read from the file at first use or when persistentDataPath changed.</summary>
        static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (_values == null || _loadedFrom != path)
                {
                    _values = Read(path);
                    _loadedFrom = path;
                }
                return _values;
            }
        }

        static Dictionary<string, object> Read(string path)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(path)) return values;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Uri.UnescapeDataString(parts[1]);
                switch (parts[0])
                {
                    case "int":
                        int i;
                        if (int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
                        break;
                    case "float":
                        float f;
                        if (float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
                        break;
                }
            }
            return values;
        }
    }
}
