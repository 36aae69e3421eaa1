/*
 * Wraps one backup folder path and lists the *.bak files directly inside it as BackupFileInfo
 * objects.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup.Archive
{

    public class BackupDiretoryInfo
    {
        private string filePath = string.Empty;
        private string fileExtendName = "*.bak";

        public BackupDiretoryInfo(string backupPath)
        {
            filePath = backupPath;
        }

        /// <summary>
        /// Returns an empty array when the folder does not exist. If listing or wrapping throws,
        /// the message goes to Trace and the files collected so far are returned.
        /// </summary>
        public BackupFileInfo[] GetFiles()
        {
            List<BackupFileInfo> backupFiles = new List<BackupFileInfo>();
            if (Directory.Exists(filePath))
            {
                try
                {
                    string[] files = Directory.GetFiles(filePath, fileExtendName);
                    if (files.Length > 0)
                    {
                        foreach (string file in files)
                        {
                            BackupFileInfo backupFile = new BackupFileInfo(file);
                            backupFiles.Add(backupFile);
                        }
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                }
            }
            return backupFiles.ToArray();
        }

        public string Name 
        {
            get { return System.IO.Path.GetFileName(filePath); }
        }

        public string FilePath
        {
            get { return filePath; }
        }

        /// <summary>
        /// Queries the file system on every read instead of caching the value.
        /// </summary>
        public DateTime CreationTime 
        {
            get { return Directory.GetCreationTime(filePath); }
        }
    }
}
