/*
 * Static helpers that find backup files and create backup devices from the application
 * configuration. Listing flows from the configured BackupDirectories through
 * BackupDiretoryInfo.GetFiles into one flat array. New backup paths are built in the configured
 * latest directory from a display name and the current local time. Characters that are invalid in
 * file names are turned into spaces. The configuration-driven overloads pick the key in the same
 * way: the default key when encryption is on, and an empty string otherwise.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Backup.Archive
{
    public static class BackupFileManager
    {
        public static BackupDiretoryInfo[] GetDiretories()
        {
            List<BackupDiretoryInfo> directories = new List<BackupDiretoryInfo>();
            string[] path = ZalrelinConfig.AppConfig.Backup.BackupDirectories;
            foreach (string p in path)
            {
                directories.Add(new BackupDiretoryInfo(p));
            }
            return directories.ToArray();
        }

        /// <summary>
        /// Returns the files from every configured directory in configuration order. A missing
        /// folder contributes nothing.
        /// </summary>
        public static IBackupFileInfo[] GetFiles()
        {
            List<IBackupFileInfo> files = new List<IBackupFileInfo>();
            foreach (BackupDiretoryInfo directory in GetDiretories())
            {
                files.AddRange(directory.GetFiles());
            }
            return files.ToArray();
        }

        public static IBackupFileInfo[] GetFiles(string diretory)
        {
            BackupDiretoryInfo directoryInfo = new BackupDiretoryInfo(diretory);
            return directoryInfo.GetFiles();
        }

        /// <summary>
        /// Concatenates the results of each directory in the given order. A folder listed twice has
        /// its files included twice.
        /// </summary>
        public static IBackupFileInfo[] GetFiles(string[] diretorys)
        {
            List<IBackupFileInfo> files = new List<IBackupFileInfo>();
            foreach (string directory in diretorys)
            {
                IBackupFileInfo[] fils = GetFiles(directory);
                if (fils != null)
                {
                    files.AddRange(fils);
                }
            }
            return files.ToArray();
        }

        /// <summary>
        /// Only builds the descriptor, in Backup mode. No device exists until its Device property
        /// is read.
        /// </summary>
        public static IBackupFileInfo CreateBackupFileInfo( IMobileDevice sourceDevice )
        {
            string path = GetBackupFilePath(sourceDevice);
            BackupFileInfo fileInfo = new BackupFileInfo(path);
            fileInfo.TransModel = BackupRestoreMode.Backup;

            return fileInfo;
        }

        /// <summary>
        /// Unlike CreateBackupFileInfo, this connects the device at once. The Connect result is not
        /// checked.
        /// </summary>
        public static IMobileDevice CreateDevice(IMobileDevice sourceDevice)
        {
            string key = ZalrelinConfig.AppConfig.Backup.IsEncryptBackupFile ? ZalrelinConfig.AppConfig.System.DefaultEncryptKey : string.Empty;

            BackupDevice device = new BackupDevice(
                GetBackupFilePath(sourceDevice), 
                key, 
                BackupRestoreMode.Backup);
            bool result = device.Connect();
            return device;
        }

        /// <summary>
        /// Uses the given password and mode unchanged and does not connect.
        /// </summary>
        public static IMobileDevice CreateDevice(string path, string password, BackupRestoreMode mode)
        {
            return new BackupDevice(path, password, mode);
        }

        public static IMobileDevice CreateDevice(string displayName)
        {
            // The name is displayName, an underscore, the local time as yyyyMMdd_HHmmss, then
            // .bak. Because HH is 24-hour and seconds are the finest unit, two calls in the same
            // second with the same name produce the same path.
            string tmpStr = displayName + "_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bak";
            string filePath = System.IO.Path.Combine(ZalrelinConfig.AppConfig.Backup.LastestDiretory, CheckCorrectFileName(tmpStr));

            string key = ZalrelinConfig.AppConfig.Backup.IsEncryptBackupFile ? ZalrelinConfig.AppConfig.System.DefaultEncryptKey : string.Empty;

            BackupDevice device = new BackupDevice(
                filePath, 
                key, 
                BackupRestoreMode.Backup);
            bool result = device.Connect();
            return device;
        }

        /// <summary>
        /// Uses the same naming as CreateDevice(string), but takes the name from the source
        /// device's DeviceInfo.DisplayName.
        /// </summary>
        public static string GetBackupFilePath(IMobileDevice sourceDevice)
        {
            string tmpStr = sourceDevice.DeviceInfo.DisplayName + "_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bak";
            return System.IO.Path.Combine(ZalrelinConfig.AppConfig.Backup.LastestDiretory, CheckCorrectFileName(tmpStr));
        }

        /// <summary>
        /// Replaces every character from Path.GetInvalidFileNameChars with a space, so the length
        /// stays the same: "A/B.bak" becomes "A B.bak". Null or empty input is returned unchanged.
        /// Since the whole name is filtered before Path.Combine, a slash in a display name cannot
        /// add a folder level.
        /// </summary>
        private static string CheckCorrectFileName(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(fileName.Length);

                char[] disableFileNames = System.IO.Path.GetInvalidFileNameChars();
                for (int i = 0; i < fileName.Length; i++)
                {
                    char ch = fileName[i];
                    if (CharInArray(ch, disableFileNames))
                    {
                        sb.Append(' ');
                    }
                    else
                    {
                        sb.Append(ch);
                    }
                }
                return sb.ToString();
            }
            return fileName;
        }

        private static bool CharInArray(char ch, char[] array)
        {
            foreach (char ac in array)
            {
                if (ch == ac)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
