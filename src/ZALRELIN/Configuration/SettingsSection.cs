using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// One section of the settings file; a setting missing or empty there takes the default given.
    /// </summary>
    public abstract class SettingsSection
    {
        private readonly ZalrelinConfig config;
        private readonly string name;

        protected SettingsSection(ZalrelinConfig config, string name)
        {
            this.config = config;
            this.name = name;
        }

        protected XmlElement Find(string key)
        {
            return config.Find(name, key);
        }

        protected string GetString(string key, string defaultValue)
        {
            XmlElement setting = Find(key);
            return setting == null || setting.InnerText.Trim().Length == 0 ? defaultValue : setting.InnerText.Trim();
        }

        /// <summary>
        /// The path set, or the default path under the data folder.
        /// </summary>
        protected string GetPath(string key, params string[] defaultParts)
        {
            return GetString(key, Path.Combine(ZalrelinConfig.MyAppDataPath, Path.Combine(defaultParts)));
        }

        protected bool GetBool(string key, bool defaultValue)
        {
            return bool.Parse(GetString(key, defaultValue.ToString()));
        }

        protected int GetInt(string key, int defaultValue)
        {
            return int.Parse(GetString(key, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        }

        protected DateTime GetDate(string key, DateTime defaultValue)
        {
            string value = GetString(key, null);
            return value == null ? defaultValue : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        /// <summary>
        /// Writes the value (dates as "o", numbers invariant) and saves the file.
        /// </summary>
        protected void Set(string key, object value)
        {
            string text = value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            config.Set(name, key, text);
        }
    }
}
