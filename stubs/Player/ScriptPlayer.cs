// Stand-in for the Unity player's part: the scene as Unity's scene would build it, and the script
// commands of the README (coordinates in stage points, origin at the centre, y up).
using System;
using System.Globalization;
using UnityEngine;

public static class ScriptPlayer
{
    /// <summary>Builds the scene afresh: one GameObject with the Futile and Main components.</summary>
    public static GameObject Start()
    {
        FrameLoop.Reset();
        GameObject scene = new GameObject("Main");
        scene.AddComponent<Futile>();
        scene.AddComponent<global::Main>();
        return scene;
    }

    public static void Command(string line)
    {
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
        {
            return;
        }
        switch (w[0])
        {
            case "wait":
                FrameLoop.Run(F(w[1]));
                break;
            case "tap":
                Press(new Vector2(F(w[1]), F(w[2])));
                Release(new Vector2(F(w[1]), F(w[2])));
                break;
            case "swipe":
                Vector2 from = new Vector2(F(w[1]), F(w[2]));
                Vector2 to = new Vector2(F(w[3]), F(w[4]));
                Press(from);
                for (int i = 1; i <= 5; i++)
                {
                    Input.SetMouse(ToPixels(from + (to - from) * (i / 5f)), true);
                    FrameLoop.Frame();
                }
                Release(to);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                FrameLoop.Frame();
                break;
            case "resize":
                Screen.SetResolution(int.Parse(w[1]), int.Parse(w[2]), false);
                FrameLoop.Frame();
                break;
            case "dump":
                Console.Write(FRenderer.Dump());
                break;
            case "quit":
                FrameLoop.Quit();
                break;
            default:
                Console.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    static void Press(Vector2 point)
    {
        Input.SetMouse(ToPixels(point), false);
        FrameLoop.Frame();
        Input.SetMouse(ToPixels(point), true);
        FrameLoop.Frame();
    }

    static void Release(Vector2 point)
    {
        Input.SetMouse(ToPixels(point), false);
        FrameLoop.Frame();
    }

    static Vector2 ToPixels(Vector2 point)
    {
        return new Vector2(point.x * Futile.displayScale + Screen.width * 0.5f, point.y * Futile.displayScale + Screen.height * 0.5f);
    }

    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
