using System.IO;
using UnityEngine;

/// <summary>
/// Whole-file reads and writes; every name is a path relative to Application.persistentDataPath
/// and may hold folders ("gamesession0/turn3.data").
/// </summary>
public static class FileUtils
{
    /// <summary>
    /// Writes the bytes, replacing the file, and creates its folder if needed.
    /// </summary>
    public static void Save(string name, byte[] bytes)
    {
        string path = FullPath(name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    /// <summary>
    /// Returns the bytes of the file, or null when there is no such file.
    /// </summary>
    public static byte[] Load(string name)
    {
        if (!Exists(name))
        {
            return null;
        }
        return File.ReadAllBytes(FullPath(name));
    }

    public static bool Exists(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        return File.Exists(FullPath(name));
    }

    /// <summary>
    /// Deletes the file; a missing file is not an error.
    /// </summary>
    public static void Delete(string name)
    {
        if (Exists(name))
        {
            File.Delete(FullPath(name));
        }
    }

    /// <summary>
    /// Copies a file over any file of the target name, creating the target's folder if needed. Does
    /// nothing when the source is missing.
    /// </summary>
    public static void Copy(string fromName, string toName)
    {
        if (!Exists(fromName))
        {
            return;
        }
        string toPath = FullPath(toName);
        Directory.CreateDirectory(Path.GetDirectoryName(toPath));
        File.Copy(FullPath(fromName), toPath, true);
    }

    private static string FullPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }
}
