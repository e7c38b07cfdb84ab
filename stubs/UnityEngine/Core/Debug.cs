// Stands in for the Unity engine (UnityEngine): see README.md.
using System;

namespace UnityEngine
{
    // The log goes to standard output; nothing is drawn.
    public static class Debug
    {
        /// <summary>
        /// Every call flushes one line at once, prefixed by its kind; plain Log adds no prefix, and
        /// a null message prints Null.
        /// </summary>
        static void Write(string kind, object message)
        {
            Console.Out.WriteLine(kind + (message == null ? "Null" : message.ToString()));
            Console.Out.Flush();
        }

        public static void Log(object message) { Write("", message); }

        public static void LogWarning(object message) { Write("Warning: ", message); }

        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogException(Exception exception) { Write("Exception: ", exception); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }
}
