// Stand-in for Unity's UnityEngine.Debug and its logger: writes to the console (safe from any thread).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }

        private static void Write(string prefix, object message)
        {
            if (unityLogger.logEnabled)
            {
                // Output goes to standard error; a null message adds nothing, where Unity prints
                // "Null".
                Console.Error.WriteLine(prefix + message);
            }
        }
    }
}
