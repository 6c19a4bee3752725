// Stand-in for the Google Analytics helper: events print one line each instead of being sent.
using System;

/// <summary>Analytics: Settings keeps the account, LogEvent prints `analytics: ...` (no network).</summary>
public static class GoogleAnalyticsHelper
{
    static string _accountId;
    static string _domain;

    /// <summary>Keeps the tracking account and the domain the events would be sent for.</summary>
    public static void Settings(string accountId, string domain)
    {
        _accountId = accountId;
        _domain = domain;
    }

    /// <summary>Prints `analytics: category / action / label / value`.</summary>
    public static void LogEvent(string category, string action, string label, string value)
    {
        Console.Out.WriteLine("analytics: " + category + " / " + action + " / " + label + " / " + value);
    }
}
