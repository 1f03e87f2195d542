// Stand-in for the Unity engine: logging to the host's log output and Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, ""); }
        /// <summary>
        /// The context is dropped; in Unity it only picks the object the editor highlights, so the
        /// logged text is the same.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }
        public static void LogError(object message, Object context) { LogError(message); }
        // As the engine: the innermost exception, then each one that wraps it ("Rethrow as").
        public static void LogException(Exception exception)
        {
            var e = exception; string stack = "";
            for (; e.InnerException != null; e = e.InnerException) stack = "Rethrow as " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace + "\n" + stack;
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message, (e.StackTrace ?? "") + "\n" + stack);
        }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        // Pauses the editor; a player goes on.
        public static void Break() { }

        static void Write(LogType type, object message, string stackTrace)
        {
            var text = message == null ? "Null" : message.ToString();
            var w = EngineLoop.LogOutput;
            if (w != null) lock (w) w.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
