using System;
using System.IO;
using System.Text.RegularExpressions;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.DeviceManagement;

namespace MobileTrans
{
    /// <summary>
    /// Helpers the transfer items share: how names read from two phones are compared, and how
    /// file and folder names are made valid and unique on the destination.
    /// </summary>
    public static class AppUtilities
    {
        /// <summary>
        /// Phones give an absent value as null or as an empty string: both are the same here;
        /// other values must match exactly.
        /// </summary>
        public static bool IsPhoneTransferStringEqual(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            {
                return string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b);
            }
            return string.Equals(a, b, StringComparison.Ordinal);
        }

        /// <summary>
        /// As IsPhoneTransferStringEqual, with runs of white space and line breaks in a street
        /// counted as one space.
        /// </summary>
        public static bool IsAddressStringEqual(string a, string b)
        {
            return IsPhoneTransferStringEqual(a == null ? null : Regex.Replace(a.Trim(), @"\s+", " "),
                b == null ? null : Regex.Replace(b.Trim(), @"\s+", " "));
        }

        /// <summary>
        /// Whether the file name's extension is one of extensions (with or without the dot, any case).
        /// </summary>
        public static bool ContainFileExtension(string[] extensions, string fileName)
        {
            string ext = Path.GetExtension(fileName ?? string.Empty).TrimStart('.');
            if (extensions == null || ext.Length == 0)
            {
                return false;
            }
            foreach (string item in extensions)
            {
                if (item != null && string.Equals(item.TrimStart('.', '*'), ext, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool CheckStringContainExt(string[] extensions, string fileName)
        {
            return ContainFileExtension(extensions, fileName);
        }

        public static bool Contains(string[] extensions, string fileName)
        {
            return ContainFileExtension(extensions, fileName);
        }

        /// <summary>
        /// The name with each character a file name may not hold replaced by replacement.
        /// </summary>
        public static string ValidateName(string fileName, char replacement)
        {
            return PathUtils.ReplaceFileNameInvalidChars(fileName, replacement);
        }

        public static string EncryptFileName(string fileName, char replacement)
        {
            return ValidateName(fileName, replacement);
        }

        public static string GetValidMediaFilename(string fileName, char replacement)
        {
            return ValidateName(fileName, replacement);
        }

        /// <summary>
        /// The next name in the series "a.mp3", "a(1).mp3", "a(2).mp3"...
        /// </summary>
        public static string GetNoDuplicatedFileName(string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            Match m = Regex.Match(name, @"^(.*)\((\d+)\)$");
            int n = m.Success ? int.Parse(m.Groups[2].Value) + 1 : 1;
            return string.Format("{0}({1}){2}", m.Success ? m.Groups[1].Value : name, n, Path.GetExtension(fileName));
        }

        /// <summary>
        /// fileName, or the next free name of its series, among the photos of folder.
        /// </summary>
        public static string GenerateDestUniqueFileName(IPhotoFolder folder, string fileName)
        {
            while (folder != null && HasFile(folder.Items, fileName))
            {
                fileName = GetNoDuplicatedFileName(fileName);
            }
            return fileName;
        }

        public static string GenerateDestUniqueVideoFileName(IVideoFolder folder, string fileName)
        {
            while (folder != null && HasFile(folder.Items, fileName))
            {
                fileName = GetNoDuplicatedFileName(fileName);
            }
            return fileName;
        }

        public static string ValidateName(IVideoFolder folder, string fileName)
        {
            return GenerateDestUniqueVideoFileName(folder, fileName);
        }

        static bool HasFile(System.Collections.IEnumerable items, string fileName)
        {
            foreach (IFileMedia media in items)
            {
                if (string.Equals(media.FileName, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The destination's photo folder at path, or null when it has none (the caller adds it).
        /// </summary>
        public static IPhotoFolder FindPhotoFolderByPath(IMobileDevice device, string title, string path)
        {
            return device.PhotoManager.Folders.Find(path);
        }

        /// <summary>
        /// The destination's video folder at path, or null when it has none (the caller adds it).
        /// </summary>
        public static IVideoFolder ValidateFolder(IMobileDevice device, string title, string path)
        {
            return device.VideoManager.Folders.Find(path);
        }

        public static string CombinePath(string folder, string fileName)
        {
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// The program is quitting: with closeDevices, every phone is let go.
        /// </summary>
        public static void AfterQuitApp(bool closeDevices)
        {
            if (closeDevices)
            {
                DeviceManager.CloseAllDevices();
            }
        }
    }
}
