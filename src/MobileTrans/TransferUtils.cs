using System;
using System.IO;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace MobileTrans
{
    /// <summary>
    /// Helpers of the copy: the backup folder check, sizes as text, the product's web pages.
    /// </summary>
    public static class TransferUtils
    {
        /// <summary>
        /// Whether a file can be written in the folder (created when missing).
        /// </summary>
        public static bool CheckDiretoryCanWrite(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                string probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllBytes(probe, new byte[0]);
                File.Delete(probe);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("backup folder {0} can't be written: {1}", path, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// size in bytes as text with the unit that keeps it under unit (1000 or 1024), e.g.
        /// 1500000 with 1000 gives "1.5 MB".
        /// </summary>
        public static string GetFileSizeStr(long size, int unit)
        {
            string[] names = { "B", "KB", "MB", "GB", "TB" };
            double value = size;
            int i = 0;
            while (value >= unit && i < names.Length - 1)
            {
                value /= unit;
                i++;
            }
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#} {1}", value, names[i]);
        }

        /// <summary>
        /// Opens the web page the Info.plist names under key, if it names one.
        /// </summary>
        public static void OpenProductURL(string key)
        {
            NSString url = NSBundle.MainBundle.ObjectForInfoDictionary(key) as NSString;
            if (url != null)
            {
                NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl((string)url));
            }
        }
    }
}
