using System;
using System.Diagnostics;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Writes log lines to the trace listeners: the program's start adds one that writes the log
    /// file in its data folder (see AppDelegate.InitializeTracer and the Logger settings).
    /// </summary>
    public static class Loger
    {
        public static void WriteLine(string message)
        {
            Trace.WriteLine(message);
        }

        /// <summary>
        /// Writes "Level: message".
        /// </summary>
        public static void WriteLine(string message, LogLevel level)
        {
            Trace.WriteLine(message, level.ToString());
        }

        public static void WriteLine(string message, Exception ex)
        {
            Trace.WriteLine(message + ex, LogLevel.Error.ToString());
        }

        public static void Write(string message, Exception ex)
        {
            WriteLine(message, ex);
        }
    }
}
