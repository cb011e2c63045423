// Stand-in for the Unity engine's Debug: writes to the console and raises Application.logMessageReceived; drawing is a no-op.
using System;

namespace UnityEngine
{
    /// <summary>Logging and debug helpers.</summary>
    public static class Debug
    {
        private static readonly object s_Lock = new object();

        /// <summary>A release player.</summary>
        public static bool isDebugBuild
        {
            // This stub always returns false. In Unity it is true in the editor and in development
            // builds.
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, Text(message), "");
        }

        public static void Log(object message, Object context)
        {
            // The context object is ignored here and in the other overloads that take one. Unity
            // uses it to link the console entry to that object.
            Write(LogType.Log, Text(message), "");
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), "");
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Text(message), "");
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, Text(message), "");
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Text(message), "");
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, Text(message), "");
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed", "");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, Text(message), "");
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        /// <summary>
        /// Does nothing here, whereas Unity pauses the editor.
        /// </summary>
        public static void Break()
        {
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(LogType type, string condition, string stackTrace)
        {
            lock (s_Lock)
            {
                switch (type)
                {
                    case LogType.Log:
                        Console.Out.WriteLine(condition);
                        break;
                    case LogType.Warning:
                        Console.Out.WriteLine("Warning: " + condition);
                        break;
                    case LogType.Exception:
                        Console.Out.WriteLine(condition + Environment.NewLine + stackTrace);
                        break;
                    default:
                        Console.Out.WriteLine(type + ": " + condition);
                        break;
                }
            }
            Application.CallLogCallback(condition, stackTrace, type);
        }
    }
}
