using System.IO;

/// <summary>
/// Data that BinaryUtils saves to and loads from a file of the persistent data folder.
/// </summary>
public interface IBinarySerializable
{
    /// <summary>
    /// Puts every field at its starting value; called when the file is missing or unreadable.
    /// </summary>
    void Defaults();

    /// <summary>
    /// Writes the whole data, its own version number first.
    /// </summary>
    void SerializeSuite(BinaryWriter bw);

    /// <summary>
    /// Reads back what SerializeSuite wrote; the reader stands at the first byte of the file, so the
    /// data reads its own version number and the version argument carries nothing.
    /// </summary>
    void DeserializeSuite(BinaryReader br, int version);
}
