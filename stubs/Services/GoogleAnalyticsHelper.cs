// Stand-in for the Google Analytics helper: events print one line each instead of being sent.
using System;

/// <summary>Analytics: LogEvent prints `analytics: ...` (no network).</summary>
public static class GoogleAnalyticsHelper
{
    /// <summary>The tracking account and domain: nothing is sent, so nothing is kept.</summary>
    public static void Settings(string accountId, string domain)
    {
    }

    /// <summary>Prints `analytics: category / action / label / value`.</summary>
    public static void LogEvent(string category, string action, string label, string value)
    {
        Console.Out.WriteLine("analytics: " + category + " / " + action + " / " + label + " / " + value);
    }
}
