// Stands in for Unity's UnityEngine.Debug console: messages go to Debug.Entries; stdout stays clean.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's LogType, this stub has no Assert or Warning members, so Log and Exception
    /// have different numeric values than in Unity.
    /// </summary>
    public enum LogType
    {
        Error,
        Log,
        Exception,
    }

    public class Debug
    {
        public struct Entry
        {
            public LogType type;
            public string message;
        }

        /// <summary>
        /// Everything logged since the last EngineLoop.Reset (or Entries.Clear()).
        /// </summary>
        public static readonly List<Entry> Entries = new List<Entry>();

        private static void Write(LogType type, string message)
        {
            var entry = new Entry { type = type, message = message };
            Entries.Add(entry);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message) { Write(LogType.Log, Text(message)); }

        public static void LogError(object message) { Write(LogType.Error, Text(message)); }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.ToString());
        }
    }
}
