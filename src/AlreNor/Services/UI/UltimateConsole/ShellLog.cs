using System;
using UnityEngine;

namespace AlreNor.Services.UI.UltimateConsole
{
    /// <summary>
    /// The SDK's console log: one line per call, tagged with the part of the SDK it comes from.
    /// </summary>
    public static class ShellLog
    {
        public enum LogSource
        {
            Ads,
            CrossPromotion,
            Shop
        }

        public static void Log(LogSource source, object message)
        {
            Debug.Log(Format(source, message));
        }

        public static void LogWarning(object message)
        {
            Debug.LogWarning(Format(null, message));
        }

        public static void LogWarning(LogSource source, object message)
        {
            Debug.LogWarning(Format(source, message));
        }

        public static void LogError(LogSource source, object message)
        {
            Debug.LogError(Format(source, message));
        }

        private static string Format(LogSource? source, object message)
        {
            // An exception is shown by its type and message, without the stack trace.
            string text = message is Exception ex ? ex.GetType().Name + ": " + ex.Message : message?.ToString();
            return source == null ? text : "[" + source + "] " + text;
        }
    }
}
