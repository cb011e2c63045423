/*
 * Builds per-object log headers and prefixes messages with that header and the calling method's
 * name. Register stores a header for a context object, and Log, Warning and Error all pass through
 * ShowLog. ShowLog formats only messages whose context has been registered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

/// <summary>
/// Utility file to handle logging of arbitrary messages
/// </summary>
public static class LogHelper
{
    enum ELogType
    {
        Info,
        Warn,
        Error
    }

    private static Dictionary<Object, String> headerLoookup = new Dictionary<object, string>();

    /// <summary>
    /// Because of the Conditional attributes, calls to this method, including the evaluation of
    /// their arguments, are compiled out unless UNITY_EDITOR or HFX_ENABLE_TRACE is defined.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("HFX_ENABLE_TRACE")]
    public static void Register(Object context, String color)
    {
        string colouredText =
          "{1}";

        String header = String.Format(colouredText, color, context.GetType().ToString());
        // Registering the same context a second time overwrites its earlier header.
        headerLoookup[context] = header;
    }

    [Conditional("UNITY_EDITOR"), Conditional("HFX_ENABLE_TRACE")]
    public static void Log(Object context, String message)
    {
        ShowLog(context, ELogType.Info, message);
    }

    [Conditional("UNITY_EDITOR"), Conditional("HFX_ENABLE_TRACE")]
    public static void Warning(Object context, String message)
    {
        ShowLog(context, ELogType.Warn, message);
    }

    [Conditional("UNITY_EDITOR"), Conditional("HFX_ENABLE_TRACE")]
    public static void Error(Object context, String message)
    {
        ShowLog(context, ELogType.Error, message);
    }

    static void ShowLog(Object context, ELogType logType, String message)
    {
        String header = String.Empty;
        // A context that was never registered is ignored, so its messages produce nothing.
        if (headerLoookup.TryGetValue(context, out header))
        {
            StackTrace trace = new StackTrace();

            // Frame 0 is ShowLog and frame 1 is Log, Warning or Error, so frame 2 is the method
            // that called the public logging method.
            int depth = 2;
            String callerName = trace.GetFrame(depth).GetMethod().Name;

            const string lineFormat = "[{0}.{1}] {2}";
            message = String.Format(lineFormat, header, callerName, message);
            switch (logType)
            {
                case ELogType.Info:
                    break;
                case ELogType.Warn:
                    break;
                case ELogType.Error:
                    break;
            }
        }
    }
}
