// Stand-in for Unity's Resources (UnityEngine): reads the files under Resources/ beside the assemblies.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Loads `Resources/<path>.<any extension>` from AppContext.BaseDirectory as a TextAsset.</summary>
    public static class Resources
    {
        /// <summary>The file's TextAsset, or null when there is none.</summary>
        public static Object Load(string path)
        {
            return Load(path, typeof(TextAsset));
        }

        /// <summary>As Load(path) when type accepts a TextAsset; null for any other type.</summary>
        public static Object Load(string path, Type type)
        {
            if (type != null && !type.IsAssignableFrom(typeof(TextAsset))) return null;
            string file = FindFile(path);
            if (file == null) return null;
            return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
        }

        /// <summary>Nothing is cached, so there is nothing to free.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        static string FindFile(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string[] found = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            if (found.Length > 0)
            {
                Array.Sort(found, StringComparer.Ordinal);
                return found[0];
            }
            return File.Exists(full) ? full : null;
        }
    }
}
