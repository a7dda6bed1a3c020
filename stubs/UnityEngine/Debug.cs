// Stand-in for Unity's UnityEngine.Debug (engine not available here): the console is stderr.
// Log and LogWarning print only with env UNITY_LOG=1; errors and exceptions always print,
// each distinct one at most three times.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly bool s_verbose = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
        private static readonly Dictionary<string, int> s_seen = new Dictionary<string, int>();

        // Exceptions logged so far (the engine logs exceptions from the game's callbacks instead of throwing).
        public static int ExceptionCount { get; private set; }

        // Errors logged so far.
        public static int ErrorCount { get; private set; }

        public static void Log(object message)
        {
            if (s_verbose) Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            if (s_verbose) Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            ErrorCount++;
            Report("Error: " + message, "Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            ExceptionCount++;
            string site = exception.StackTrace?.Split('\n')[0];
            Report(exception.GetType().Name + ": " + exception.Message + site, "Exception: " + exception);
        }

        internal static void ResetCounts()
        {
            s_seen.Clear();
        }

        private static void Report(string key, string text)
        {
            s_seen.TryGetValue(key, out int count);
            s_seen[key] = ++count;
            if (count <= 3) Console.Error.WriteLine(text);
            if (count == 3) Console.Error.WriteLine("(repeats of the above are not printed)");
        }
    }
}
