// Stand-in for the Unity engine's Debug and LogType (UnityEngine): messages go to standard output and raise
// Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);

        public static void LogWarning(object message) => Write(message, LogType.Warning);

        public static void LogError(object message) => Write(message, LogType.Error);

        /// <summary>
        /// The context is ignored; in Unity it links the log entry to that object.
        /// </summary>
        public static void LogError(object message, Object context) => Write(message, LogType.Error);

        internal static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Console.WriteLine("[Exception] " + condition + Environment.NewLine + exception.StackTrace);
            Application.RaiseLog(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            string stackTrace = type == LogType.Error ? new System.Diagnostics.StackTrace(2, true).ToString() : "";
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
