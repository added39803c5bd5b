// Stand-in for the Unity engine: UnityEngine.Debug (the log goes to stdout).
using System;

namespace UnityEngine
{
    /// <summary>Log output: messages go to stdout, warnings and errors with a prefix.</summary>
    public static class Debug
    {
        private static readonly object s_lock = new object();

        private static void Write(string prefix, object message)
        {
            lock (s_lock)
            {
                Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
                Console.Out.Flush();
            }
        }

        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// This stub ignores the context object, which Unity's console uses to point at the object
        /// that logged the message.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }

        /// <summary>Logs message as an error when condition is false.</summary>
        public static void Assert(bool condition) { if (!condition) Write("Error: ", "Assertion failed"); }
        /// <summary>
        /// This stub always checks the condition and logs a failure with the Error prefix. Unity's
        /// Debug.Assert is conditional on UNITY_ASSERTIONS and logs with its own Assert log type.
        /// </summary>
        public static void Assert(bool condition, object message) { if (!condition) Write("Error: ", message); }

        /// <summary>Drawing: accepted, nothing is drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
