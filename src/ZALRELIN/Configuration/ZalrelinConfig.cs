using System;
using System.IO;
using System.Xml;
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The program's settings, read from an XML settings file (setting.wapp): the root holds one
    /// element a section (System, Backup, ...), each section one element a setting, named as the
    /// properties are. A missing or empty setting takes its default; paths default under
    /// MyAppDataPath. Setting a value writes the file at once.
    /// </summary>
    public class ZalrelinConfig
    {
        private readonly string settingFile;
        private readonly XmlDocument document = new XmlDocument();
        private static string appPath;

        /// <summary>
        /// platform, build, productName and version name the program that reads the file; the
        /// settings do not depend on them.
        /// </summary>
        public ZalrelinConfig(string settingFile, MobilePlatformID platform, int build, string productName, string version)
        {
            this.settingFile = settingFile;
            if (File.Exists(settingFile))
            {
                document.Load(settingFile);
            }
            if (document.DocumentElement == null)
            {
                document.AppendChild(document.CreateElement("Settings"));
            }
            System = new SystemSettings(this);
            Backup = new BackupSettings(this);
            Converter = new ConverterSettings(this);
            WorkingDirectory = new WorkingDirectorySettings(this);
            Logger = new LoggerSettings(this);
            Drivers = new DriversSettings(this);
            RestoreTime = new RestoreTimeSettings(this);
        }

        public static ZalrelinConfig AppConfig { get; set; }

        /// <summary>
        /// The folder of the program's own files (adb, the daemon package); the program's folder
        /// until the start sets it.
        /// </summary>
        public static string AppPath
        {
            get { return appPath ?? AppDomain.CurrentDomain.BaseDirectory; }
            set { appPath = value; }
        }

        /// <summary>
        /// The user's data folder: ProductName under the local application data folder
        /// ($XDG_DATA_HOME, else ~/.local/share, on Linux).
        /// </summary>
        public static string MyAppDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), MyApp.ProductName); }
        }

        public SystemSettings System { get; private set; }

        public BackupSettings Backup { get; private set; }

        public ConverterSettings Converter { get; private set; }

        public WorkingDirectorySettings WorkingDirectory { get; private set; }

        public LoggerSettings Logger { get; private set; }

        public DriversSettings Drivers { get; private set; }

        public RestoreTimeSettings RestoreTime { get; private set; }

        /// <summary>
        /// The setting's element, or null when the file has none.
        /// </summary>
        internal XmlElement Find(string section, string key)
        {
            lock (document)
            {
                XmlElement element = document.DocumentElement[section];
                return element == null ? null : element[key];
            }
        }

        internal void Set(string section, string key, string value)
        {
            lock (document)
            {
                XmlElement element = document.DocumentElement[section] ?? (XmlElement)document.DocumentElement.AppendChild(document.CreateElement(section));
                XmlElement setting = element[key] ?? (XmlElement)element.AppendChild(document.CreateElement(key));
                setting.InnerText = value;
                Save(document, settingFile);
            }
        }

        protected virtual void Save(XmlDocument settings, string file)
        {
            settings.Save(file);
        }
    }
}
