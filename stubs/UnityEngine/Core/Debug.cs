// Stand-in for UnityEngine's Debug (UnityEngine.CoreModule): only what src/ and the other stand-ins use.
// Logs go to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write("Log", message, null);

        public static void LogWarning(object message) => Write("Warning", message, null);

        public static void LogError(object message) => Write("Error", message, null);

        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args), null);

        // Also kept in Engine.Exceptions, like every exception the engine catches.
        public static void LogException(Exception exception) => Engine.ReportException(exception, null);

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        internal static void LogException(Exception exception, Object context) => Write("Exception", exception, context);

        private static void Write(string level, object message, Object context)
        {
            string where = Object.IsAlive(context) ? " [" + context.name + "]" : "";
            Console.WriteLine($"[{level}]{where} {message}");
        }
    }
}
