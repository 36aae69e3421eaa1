namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The Logger section: what goes to the log. The log file is the data folder's name plus
    /// ".log", in the data folder.
    /// </summary>
    public class LoggerSettings : SettingsSection
    {
        public LoggerSettings(ZalrelinConfig config)
            : base(config, "Logger")
        {
        }

        /// <summary>
        /// Keep the debug listeners there were besides the log file.
        /// </summary>
        public bool DebugView
        {
            get { return GetBool("DebugView", false); }
        }

        /// <summary>
        /// Keep the trace listeners there were (the console) besides the log file.
        /// </summary>
        public bool TraceView
        {
            get { return GetBool("TraceView", false); }
        }

        /// <summary>
        /// Log whole packets of the phone sessions.
        /// </summary>
        public bool SessionLog
        {
            get { return GetBool("SessionLog", false); }
        }

        /// <summary>
        /// Log adb commands and their output.
        /// </summary>
        public bool AdbLog
        {
            get { return GetBool("AdbLog", false); }
        }

        public bool PhoneTransferLog
        {
            get { return GetBool("PhoneTransferLog", false); }
        }
    }
}
