// Stand-in for the Unity engine's Debug: each call prints one line to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Log($"[Warning] {message}");
        public static void LogError(object message) => Log($"[Error] {message}");
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        /// <summary>Type, message and the frame that threw.</summary>
        public static void LogException(Exception exception)
        {
            var at = exception.StackTrace?.Split('\n')[0].Trim();
            Log($"[Exception] {exception.GetType().Name}: {exception.Message} {at}");
        }
    }
}
