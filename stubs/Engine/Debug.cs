// Stand-in for UnityEngine.Debug (Unity engine): log lines printed to standard output and kept in Engine.Log.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(object message) => Debug.Write(LogType.Log, message);
        public void Log(string tag, object message) => Debug.Write(LogType.Log, tag + ": " + Debug.Text(message));
        public void Log(LogType logType, object message) => Debug.Write(logType, message);
        public void LogWarning(string tag, object message) => Debug.Write(LogType.Warning, tag + ": " + Debug.Text(message));
        public void LogError(string tag, object message) => Debug.Write(LogType.Error, tag + ": " + Debug.Text(message));
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        internal static string Text(object message) => message == null ? "Null" : message.ToString();
        internal static void Write(LogType type, object message)
        {
            string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Log ? null : "Error: ";
            Engine.WriteLine(Text(message), prefix);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        // Unity's console form "Type: message"; the stack trace goes to standard error.
        public static void LogException(Exception exception)
        {
            Engine.WriteLine(exception.GetType().Name + ": " + exception.Message, "Error: ");
            Console.Error.WriteLine(exception.StackTrace);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
    }
}
