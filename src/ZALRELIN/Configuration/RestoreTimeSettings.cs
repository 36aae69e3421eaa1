using System;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The RestoreTime section: when iTunes backups and iTunes music were last restored;
    /// 1971-01-01 means never.
    /// </summary>
    public class RestoreTimeSettings : SettingsSection
    {
        private static readonly DateTime Never = new DateTime(1971, 1, 1);

        public RestoreTimeSettings(ZalrelinConfig config)
            : base(config, "RestoreTime")
        {
        }

        public DateTime RestoreiTunesTime
        {
            get { return GetDate("RestoreiTunesTime", Never); }
            set { Set("RestoreiTunesTime", value); }
        }

        public DateTime RestoreiTunesMusicTime
        {
            get { return GetDate("RestoreiTunesMusicTime", Never); }
            set { Set("RestoreiTunesMusicTime", value); }
        }
    }
}
