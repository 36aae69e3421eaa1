using System;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The System section: run counts and times, the backup key, device limits.
    /// </summary>
    public class SystemSettings : SettingsSection
    {
        private readonly DateTime currentStartTime = DateTime.Now;
        private readonly bool isFirstStart;

        public SystemSettings(ZalrelinConfig config)
            : base(config, "System")
        {
            isFirstStart = GetString("LastStartTime", null) == null;
        }

        /// <summary>
        /// The password of encrypted backup files.
        /// </summary>
        public string DefaultEncryptKey
        {
            get { return GetString("DefaultEncryptKey", string.Empty); }
        }

        /// <summary>
        /// The devices counted against the transfer limit, as the caller encodes them.
        /// </summary>
        public string limitDeviceInfo
        {
            get { return GetString("limitDeviceInfo", string.Empty); }
            set { Set("limitDeviceInfo", value); }
        }

        public int RunTimeCount
        {
            get { return GetInt("RunTimeCount", 0); }
            set { Set("RunTimeCount", value); }
        }

        public DateTime LastStartTime
        {
            get { return GetDate("LastStartTime", currentStartTime); }
            set { Set("LastStartTime", value); }
        }

        /// <summary>
        /// When these settings were read.
        /// </summary>
        public DateTime CurrentStartTime
        {
            get { return currentStartTime; }
        }

        /// <summary>
        /// True when the file held no LastStartTime when it was read.
        /// </summary>
        public bool IsFirstStart
        {
            get { return isFirstStart; }
        }

        /// <summary>
        /// A business licence's device limit; empty keeps the usual limit.
        /// </summary>
        public string BusinesslimitDeviceNum
        {
            get { return GetString("BusinesslimitDeviceNum", string.Empty); }
        }

        /// <summary>
        /// The business licence's e-mail, encoded as the caller reads it; empty for none.
        /// </summary>
        public string BusinesslimitDeviceEmail
        {
            get { return GetString("BusinesslimitDeviceEmail", string.Empty); }
        }
    }
}
