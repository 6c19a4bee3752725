using System;

public static class CodeUtils
{
    /// <summary>
    /// The enum value of that name (case ignored); throws ArgumentException for an unknown name.
    /// </summary>
    public static T ParseEnum<T>(string value) where T : struct
    {
        return (T)Enum.Parse(typeof(T), value, true);
    }
}
