/*
 * Writes session packets and action messages to System.Diagnostics.Trace. Each packet line gets a
 * direction prefix, and sent and received packets are cut to 1024 characters unless full session
 * logging is configured.
 */
namespace ZALRELIN.Device.Android
{
    using System;
    using System.Diagnostics;
    using ZALRELIN.Device.Android.Protocols;
    using ZALRELIN.Common;

    internal static class AndroidLoger
    {
        private static bool fullLog;
        private static int C_MaxLen = 1024;

        /// <summary>
        /// The config is read once. Full logging sets the limit to 0, and the C_MaxLen &gt; 0
        /// checks below then turn off truncation.
        /// </summary>
        static AndroidLoger()
        {
            fullLog = ZALRELIN.Configuration.ZalrelinConfig.AppConfig.Logger.SessionLog;
            if (fullLog)
            {
                C_MaxLen = 0;
            }
        }

        public static void PacketLog(string value, PacketDirection dir)
        {
            bool flush = Trace.AutoFlush;
            // AutoFlush is off while the prefix, body and newline are written in separate calls,
            // so they are not flushed one by one; the caller's setting is restored at the end.
            Trace.AutoFlush = false;

            string compressValue = string.Empty;

            // A 1500-character sent or received packet is logged as its first 1024 characters.
            // Error and Info lines are always logged in full.
            bool compress = value.Length > C_MaxLen;
            switch (dir)
            {
                case PacketDirection.Send:
                    Trace.Write("S: ");

                    if (compress && C_MaxLen > 0)
                    {
                        compressValue = value.Substring(0, C_MaxLen);
                    }
                    else
                    {
                        compressValue = value;
                    }

                    Trace.Write(compressValue);
                    Trace.Write(Environment.NewLine);
                    break;
                case PacketDirection.Recv:
                    Trace.Write("R: ");

                    if (compress && C_MaxLen > 0)
                    {
                        compressValue = value.Substring(0, C_MaxLen);
                    }
                    else
                    {
                        compressValue = value;
                    }

                    Trace.Write(compressValue);
                    Trace.Write(Environment.NewLine);
                    break;
                case PacketDirection.Error:
                    Trace.WriteLine("E: " + value);
                    break;
                case PacketDirection.Info:
                    Trace.WriteLine("I: " + value);
                    break;
            }

            Trace.AutoFlush = flush;
        }

        public static void ActionLog(string value)
        {
            Trace.WriteLine(value);
        }
    }
}
