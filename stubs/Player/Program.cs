// Stand-in for the Unity player: builds the scene (one GameObject with the Futile and Main
// components), runs the frame loop and feeds it input from a script, one command a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader script = args.Length > 0 && File.Exists(args[0]) ? File.OpenText(args[0]) : Console.In;
        ScriptPlayer.Start();
        string line;
        while (!FrameLoop.hasQuit && (line = script.ReadLine()) != null)
        {
            ScriptPlayer.Command(line);
        }
        if (!FrameLoop.hasQuit)
        {
            FrameLoop.Quit();
        }
        return 0;
    }
}
