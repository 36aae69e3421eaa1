using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The Backup section: where backups are written and looked for, and the Android app list.
    /// </summary>
    public class BackupSettings : SettingsSection
    {
        public BackupSettings(ZalrelinConfig config)
            : base(config, "Backup")
        {
        }

        public string DefaultDirectory
        {
            get { return GetPath("DefaultDirectory", "Backup"); }
        }

        /// <summary>
        /// The folders searched for backups: the Directory elements of BackupDirectories, or
        /// DefaultDirectory alone when there are none.
        /// </summary>
        public string[] BackupDirectories
        {
            get
            {
                List<string> directories = new List<string>();
                XmlElement setting = Find("BackupDirectories");
                if (setting != null)
                {
                    foreach (XmlElement directory in setting.GetElementsByTagName("Directory"))
                    {
                        if (directory.InnerText.Trim().Length > 0)
                        {
                            directories.Add(directory.InnerText.Trim());
                        }
                    }
                }
                if (directories.Count == 0)
                {
                    directories.Add(DefaultDirectory);
                }
                return directories.ToArray();
            }
        }

        /// <summary>
        /// Where new backups are written: the first of BackupDirectories unless set.
        /// </summary>
        public string LastestDiretory
        {
            get { return GetString("LastestDiretory", BackupDirectories[0]); }
        }

        /// <summary>
        /// A BlackBerry backup folder the user chose; empty for none.
        /// </summary>
        public string BlackBerryBackupPath
        {
            get { return GetString("BlackBerryBackupPath", string.Empty); }
            set { Set("BlackBerryBackupPath", value); }
        }

        public bool IsEncryptBackupFile
        {
            get { return GetBool("IsEncryptBackupFile", false); }
        }

        /// <summary>
        /// The folder of the downloaded Android app list.
        /// </summary>
        public string ApksInfoConfig
        {
            get { return GetPath("ApksInfoConfig", "config"); }
        }

        public string ApksInfoConfigPath
        {
            get { return GetString("ApksInfoConfigPath", Path.Combine(ApksInfoConfig, "ApksInfo.xml")); }
        }

        public string ApksInfoURL
        {
            get { return GetString("ApksInfoURL", string.Empty); }
        }

        public string ApksInfoVersionURL
        {
            get { return GetString("ApksInfoVersionURL", string.Empty); }
        }
    }
}
