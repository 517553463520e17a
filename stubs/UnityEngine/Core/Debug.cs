// Stand-in for UnityEngine.Debug (Unity engine): logs to the console and counts into EngineLoop.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// This is fixed at false here, whereas Unity reports true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static bool developerConsoleVisible { get; set; }

        static string Text(object message) => message == null ? "Null" : message is Object o && !o ? "null" : message.ToString();

        internal static void Write(LogType type, string text, string stackTrace = "")
        {
            string line = (type == LogType.Log ? "Log" : type.ToString()) + ": " + text;
            lock (EngineLoop.Log) EngineLoop.Log.Add(line);
            if (type == LogType.Error || type == LogType.Assert) EngineLoop.ErrorCount++;
            else if (type == LogType.Exception) EngineLoop.ExceptionCount++;
            else if (type == LogType.Warning) EngineLoop.WarningCount++;
            if (EngineLoop.EchoToConsole) Console.WriteLine(line);
            Application.RaiseLog(text, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, Text(message));
        /// <summary>
        /// This overload and the other context overloads ignore the context argument. In Unity it
        /// links the console entry to that object, so clicking the entry selects it.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, Text(message));
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Text(message));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => Write(LogType.Error, Text(message));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString() ?? "Null", exception?.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, Text(message));
        public static void LogAssertion(object message, Object context) => Write(LogType.Assert, Text(message));

        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message)); }
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, Text(message)); }
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition, Object context) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        [Conditional("UNITY_ASSERTIONS")] public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }

        /// <summary>
        /// DrawLine, DrawRay, Break and ClearDeveloperConsole have empty bodies here, so nothing is
        /// drawn and nothing pauses. Unity draws these lines in the Scene view, and Break pauses
        /// the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}
