/*
 * Sends log text to System.Diagnostics.Trace. WriteLine and the exception overload write only when
 * all of the level's bits fall within LogerLevel, which always returns Error. The overload taking
 * a message and a level writes without checking the level.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Syromex.IOSDatabase.Photos
{
    public static class Loger
    {
        #region Write File Logger
        public static void WriteLine(string message, LogerLevel level)
        {
            if ((LogerLevel & level) == level)
            {
                Trace.WriteLine(message);
            }
        }

        /// <summary>
        /// Appends the exception's full text directly after the message, with no separator.
        /// </summary>
        public static void Write(string message, Exception ex)
        {
            if ((LogerLevel & LogerLevel.Error) == LogerLevel.Error)
            {
                Trace.Write(string.Format("{0}{1}", message, ex.ToString()));
            }
        }

        public static void Write(string message, LogerLevel level)
        {
            Trace.Write(message);
        }
        #endregion

        public static LogerLevel LogerLevel
        {
            get
            {
                LogerLevel defaultLog = LogerLevel.Error;
                return defaultLog;
            }
        }
    }
}
