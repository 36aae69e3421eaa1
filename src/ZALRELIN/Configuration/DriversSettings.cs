using System.IO;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The Drivers section: adb, the helper app installed on Android phones and where updates of
    /// it come from.
    /// </summary>
    public class DriversSettings : SettingsSection
    {
        public DriversSettings(ZalrelinConfig config)
            : base(config, "Drivers")
        {
        }

        /// <summary>
        /// The adb program; "adb" in AppPath unless set.
        /// </summary>
        public string ADBPath
        {
            get { return GetString("ADBPath", Path.Combine(ZalrelinConfig.AppPath, "adb")); }
        }

        /// <summary>
        /// The helper app that ships with the program, in AppPath unless set.
        /// </summary>
        public string LocalDaemonPath
        {
            get { return GetString("LocalDaemonPath", Path.Combine(ZalrelinConfig.AppPath, "daemon.apk")); }
        }

        /// <summary>
        /// The last downloaded helper app, in the data folder.
        /// </summary>
        public string AppDaemonPath
        {
            get { return GetPath("AppDaemonPath", "Drivers", "daemon.apk"); }
        }

        /// <summary>
        /// Where a download of the helper app goes before it replaces AppDaemonPath.
        /// </summary>
        public string TempDaemonPath
        {
            get { return GetPath("TempDaemonPath", "Drivers", "Temp", "daemon.apk"); }
        }

        public string DaemonDownloadURL
        {
            get { return GetString("DaemonDownloadURL", string.Empty); }
        }

        public string DaemonVersionNameURL
        {
            get { return GetString("DaemonVersionNameURL", string.Empty); }
        }

        /// <summary>
        /// The drivers database; its host also serves device pictures. Must be an absolute URL.
        /// </summary>
        public string DriversDBUrl
        {
            get { return GetString("DriversDBUrl", "http://localhost/drivers/"); }
        }

        /// <summary>
        /// A downloaded helper app waits at TempDaemonPath.
        /// </summary>
        public bool IsDaemonDownloadOK
        {
            get { return GetBool("IsDaemonDownloadOK", false); }
            set { Set("IsDaemonDownloadOK", value); }
        }
    }
}
