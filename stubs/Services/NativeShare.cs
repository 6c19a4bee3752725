// Stand-in for the NativeShare plugin: sharing prints the text instead of opening the share sheet.
using System;

/// <summary>Native sharing: ShareScreenshotWithText prints `share: text`.</summary>
public class NativeShare
{
    static NativeShare _instance;

    NativeShare()
    {
    }

    public static NativeShare Instance()
    {
        if (_instance == null) _instance = new NativeShare();
        return _instance;
    }

    /// <summary>No screenshot is taken; the text is printed.</summary>
    public void ShareScreenshotWithText(string text)
    {
        Console.Out.WriteLine("share: " + text);
    }
}
