/*
 * Describes one backup file on disk and lazily opens it as a BackupDevice. The device uses the
 * configured default key when backup encryption is enabled, and an empty key otherwise. Set
 * TransModel before Device is first read, because the device is built only once, with the mode
 * current at that moment.
 */
using System;
using System.IO;

using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Backup.Archive
{

    public class BackupFileInfo : IBackupFileInfo
    {
        private FileInfo fileInfo;
        private BackupDevice device;
        private BackupRestoreMode transModel = BackupRestoreMode.Restore;

        public BackupFileInfo(string filePath)
        {
            this.fileInfo = new System.IO.FileInfo(filePath);
        }

        public BackupRestoreMode TransModel
        {
            get { return transModel; }
            set { transModel = value; }
        }

        public string Name
        {
            get
            {
                return fileInfo.Name;
            }
        }

        public string FilePath
        {
            get
            {
                return fileInfo.FullName;
            }
        }

        public DateTime CreationTime
        {
            get
            {
                return fileInfo.CreationTime;
            }
        }

        /// <summary>
        /// If a device was already created, this disconnects it, deletes its archive, disposes it
        /// and forgets it. Otherwise it deletes the file directly. The DisConnect result is not
        /// checked.
        /// </summary>
        public void Delete()
        {
            if (device != null)
            {
                bool result = device.DisConnect();
                device.Archive.Delete();
                device.Dispose();
                device = null;
            }
            else
            {
                fileInfo.Delete();
            }
        }

        /// <summary>
        /// The device is created on first access and reused afterwards until Delete clears it.
        /// </summary>
        public IMobileDevice Device
        {
            get 
            {
                if (device == null)
                {
                    string key = ZalrelinConfig.AppConfig.Backup.IsEncryptBackupFile
                        ? ZalrelinConfig.AppConfig.System.DefaultEncryptKey
                        : string.Empty;
                    device = new BackupDevice(this.fileInfo.FullName, key, this.transModel);
                }
                return device;
            }
        }


        public bool IsEncryption
        {
            get { return true; }
        }
    }
}
