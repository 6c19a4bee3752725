using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves and loads IBinarySerializable data as files (through FileUtils), and writes and reads the
/// dictionaries that such data holds.
/// </summary>
public static class BinaryUtils
{
    /// <summary>
    /// Hands the data a reader at the first byte of the file. When the file is missing, or reading
    /// it throws, the data gets its Defaults instead.
    /// </summary>
    public static void Load(string name, IBinarySerializable data)
    {
        try
        {
            byte[] bytes = FileUtils.Load(name);
            if (bytes == null)
            {
                data.Defaults();
                return;
            }
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    data.DeserializeSuite(br, 0);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("BinaryUtils.Load(" + name + "): unreadable, defaults used: " + e.Message);
            data.Defaults();
        }
    }

    /// <summary>
    /// The file holds exactly what SerializeSuite writes.
    /// </summary>
    public static void Save(string name, IBinarySerializable data)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                data.SerializeSuite(bw);
                bw.Flush();
                FileUtils.Save(name, ms.ToArray());
            }
        }
    }

    /// <summary>
    /// The count, then each key and value; null is written as an empty dictionary.
    /// </summary>
    public static void Write(Dictionary<int, int> dico, BinaryWriter bw)
    {
        if (dico == null)
        {
            bw.Write(0);
            return;
        }
        bw.Write(dico.Count);
        foreach (KeyValuePair<int, int> pair in dico)
        {
            bw.Write(pair.Key);
            bw.Write(pair.Value);
        }
    }

    /// <summary>
    /// The count, then each key and value; null is written as an empty dictionary.
    /// </summary>
    public static void Write(Dictionary<string, double> dico, BinaryWriter bw)
    {
        if (dico == null)
        {
            bw.Write(0);
            return;
        }
        bw.Write(dico.Count);
        foreach (KeyValuePair<string, double> pair in dico)
        {
            bw.Write(pair.Key);
            bw.Write(pair.Value);
        }
    }

    public static Dictionary<int, int> ReadDicoIntInt(BinaryReader br)
    {
        int count = br.ReadInt32();
        Dictionary<int, int> dico = new Dictionary<int, int>();
        for (int i = 0; i < count; i++)
        {
            int key = br.ReadInt32();
            dico[key] = br.ReadInt32();
        }
        return dico;
    }

    public static Dictionary<string, double> ReadDicoStringDouble(BinaryReader br)
    {
        int count = br.ReadInt32();
        Dictionary<string, double> dico = new Dictionary<string, double>();
        for (int i = 0; i < count; i++)
        {
            string key = br.ReadString();
            dico[key] = br.ReadDouble();
        }
        return dico;
    }
}
