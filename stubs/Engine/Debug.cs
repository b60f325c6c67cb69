// Stand-in for UnityEngine.Debug (Unity engine): log lines printed to standard output and kept in Engine.Log.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3 }

    public class Logger
    {
        public void Log(object message) => Debug.Write(LogType.Log, message);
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
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        // Unity's console form "Type: message"; the stack trace goes to standard error.
        public static void LogException(Exception exception)
        {
            Engine.WriteLine(exception.GetType().Name + ": " + exception.Message, "Error: ");
            Console.Error.WriteLine(exception.StackTrace);
        }
    }
}
