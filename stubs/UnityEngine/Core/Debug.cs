// Stands in for UnityEngine.Debug and its logger: every message goes to standard output.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType logType, object message);
        void Log(object message);
        void LogError(string tag, object message);
        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; }
        public LogType filterLogType { get; set; }

        public Logger() { logEnabled = true; filterLogType = LogType.Log; }

        public void Log(LogType logType, object message)
        {
            if (!logEnabled) return;
            if (logType == LogType.Error || logType == LogType.Exception || logType == LogType.Assert) Debug.s_ErrorCount++;
            string prefix = logType == LogType.Log ? "" : logType.ToString().ToUpperInvariant() + ": ";
            Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        public void Log(object message) { Log(LogType.Log, message); }
        public void LogError(string tag, object message) { Log(LogType.Error, tag + ": " + message); }
        public void LogException(Exception exception) { Log(LogType.Exception, exception == null ? "null" : exception.ToString()); }
    }

    public static class Debug
    {
        internal static int s_ErrorCount;
        private static readonly Logger s_Logger = new Logger();

        public static ILogger logger { get { return s_Logger; } }
        public static ILogger unityLogger { get { return s_Logger; } }
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        public static void Log(object message, Object context) { s_Logger.Log(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { s_Logger.Log(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { s_Logger.Log(LogType.Warning, message); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { s_Logger.Log(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { s_Logger.Log(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { s_Logger.Log(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception); }
        public static void LogException(Exception exception, Object context) { s_Logger.LogException(exception); }

        public static void Assert(bool condition) { if (!condition) s_Logger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) s_Logger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) s_Logger.Log(LogType.Assert, message); }

    }
}
