using System;

/// <summary>
/// Unix timestamps: seconds since 1970-01-01 00:00.
/// </summary>
public static class TimeUtils
{
    private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0);

    /// <summary>
    /// The current UTC time.
    /// </summary>
    public static double DateTimeToUnixTimestamp()
    {
        return DateTimeToUnixTimestamp(DateTime.UtcNow);
    }

    /// <summary>
    /// The clock reading of the date as given, without any time zone change: DateTime.Now gives
    /// local time.
    /// </summary>
    public static double DateTimeToUnixTimestamp(DateTime dateTime)
    {
        return (dateTime - EPOCH).TotalSeconds;
    }
}
