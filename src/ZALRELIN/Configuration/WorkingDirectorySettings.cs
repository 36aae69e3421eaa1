using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The WorkingDirectory section: cache folders.
    /// </summary>
    public class WorkingDirectorySettings : SettingsSection
    {
        public WorkingDirectorySettings(ZalrelinConfig config)
            : base(config, "WorkingDirectory")
        {
        }

        public string DeviceImageCachePath
        {
            get { return GetPath("DeviceImageCachePath", "DeviceImages"); }
        }

        /// <summary>
        /// Emptied when the program ends.
        /// </summary>
        public string iOSCachePath
        {
            get { return GetPath("iOSCachePath", "iOSCache"); }
        }

        /// <summary>
        /// Emptied when the program ends.
        /// </summary>
        public string TransferCachePath
        {
            get { return GetPath("TransferCachePath", "TransferCache"); }
        }

        /// <summary>
        /// The file in cacheDirectory that holds a copy of url: the MD5 of the url in hex, with the
        /// url's extension. The folder is made when createDirectory is set.
        /// </summary>
        public string GetCachedFileName(string cacheDirectory, string url, bool createDirectory)
        {
            if (createDirectory)
            {
                Directory.CreateDirectory(cacheDirectory);
            }
            string hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", string.Empty).ToLowerInvariant();
            }
            Uri uri;
            string path = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url;
            return Path.Combine(cacheDirectory, hash + Path.GetExtension(path));
        }
    }
}
