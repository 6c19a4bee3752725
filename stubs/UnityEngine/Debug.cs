// Stand-in for Unity's Debug (UnityEngine): log calls print one line each to Console.Out.
using System;

namespace UnityEngine
{
    /// <summary>Prints log messages to the standard output.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("warning: " + (message == null ? "Null" : message.ToString()));
        }

        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine("exception: " + (exception == null ? "Null" : exception.ToString()));
        }
    }
}
