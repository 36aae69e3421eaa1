using System;
using System.IO;
using Syromex.IOSDatabase.Photos;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// One iTunes backup folder: the values of its Manifest.plist and Status.plist, and the paths
    /// of the files it holds. A file of the phone is stored flat in the folder under the hex SHA-1
    /// of "Domain-relative/path".
    /// </summary>
    internal class BackupDiretoryInfo : IBackupFileInfo
    {
        private string filePath;
        private BackupManifest mainFest;
        private BackupStatus status;
        private iTunesBackupDevice device;

        /// <summary>
        /// Reads the folder's Manifest.plist and Status.plist; a missing file leaves its values
        /// empty.
        /// </summary>
        public BackupDiretoryInfo(string path)
        {
            this.filePath = path;
            this.mainFest = LoadPList<BackupManifest>("Manifest.plist") ?? new BackupManifest();
            this.status = LoadPList<BackupStatus>("Status.plist") ?? new BackupStatus();
        }

        private T LoadPList<T>(string fileName) where T : class
        {
            string path = System.IO.Path.Combine(filePath, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            return (T)new PListSerializer().Deserialize(NSDictionary.FromFile(path), typeof(T));
        }

        public BackupManifest MainFest
        {
            get { return mainFest; }
        }

        public BackupStatus Status
        {
            get { return status; }
        }

        /// <summary>
        /// The local path of a phone file, e.g. ("HomeDomain", "Library/SMS/sms.db").
        /// </summary>
        public string GetFilePath(string domain, string relativePath)
        {
            return System.IO.Path.Combine(filePath, IOSUtils.GetFileSHA1(domain + "-" + relativePath));
        }

        public string ContactDBFullPath
        {
            get { return GetFilePath("HomeDomain", "Library/AddressBook/AddressBook.sqlitedb"); }
        }

        public string ContactImageDBFullPath
        {
            get { return GetFilePath("HomeDomain", "Library/AddressBook/AddressBookImages.sqlitedb"); }
        }

        public string SMSDBFullPath
        {
            get { return GetFilePath("HomeDomain", "Library/SMS/sms.db"); }
        }

        public string CalllogDBFullPath
        {
            get { return GetFilePath("WirelessDomain", "Library/CallHistory/call_history.db"); }
        }

        public string iOS8CalllogDBFullPath
        {
            get { return GetFilePath("HomeDomain", "Library/CallHistoryDB/CallHistory.storedata"); }
        }

        public string CalendarDBFullPath
        {
            get { return GetFilePath("HomeDomain", "Library/Calendar/Calendar.sqlitedb"); }
        }

        public string PhotoDBFullPath
        {
            get { return GetFilePath("CameraRollDomain", "Media/PhotoData/Photos.sqlite"); }
        }

        /// <summary>
        /// The local path of a photo the photo database names relative to the Media folder, e.g.
        /// "DCIM/100APPLE/IMG_0001.JPG".
        /// </summary>
        public string GetPhotoPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            return GetFilePath("CameraRollDomain", "Media/" + path.TrimStart('/'));
        }

        /// <summary>
        /// The iTunes library of this computer (music mode), from the setting
        /// BackupDiretoryManager.ITunesFolder.
        /// </summary>
        public string ITunesMusicLibraryITLPath
        {
            get { return System.IO.Path.Combine(BackupDiretoryManager.ITunesFolder, "iTunes Library.itl"); }
        }

        public string ITunesMusicLibraryXMLPath
        {
            get { return System.IO.Path.Combine(BackupDiretoryManager.ITunesFolder, "iTunes Music Library.xml"); }
        }

        #region IBackupFileInfo

        /// <summary>
        /// The phone's name as the backup recorded it.
        /// </summary>
        public string Name
        {
            get { return mainFest.Lockdown != null ? mainFest.Lockdown.DeviceName : null; }
        }

        public string FilePath
        {
            get { return filePath; }
        }

        /// <summary>
        /// When the backup was made (Status.plist); the folder's time when that is missing.
        /// </summary>
        public DateTime CreationTime
        {
            get { return status.Date != DateTime.MinValue ? status.Date.ToLocalTime() : Directory.GetLastWriteTime(filePath); }
        }

        public IMobileDevice Device
        {
            get
            {
                if (device == null)
                {
                    device = new iTunesBackupDevice(this);
                }
                return device;
            }
        }

        /// <summary>
        /// An encrypted backup's databases can't be read; the restore refuses it.
        /// </summary>
        public bool IsEncryption
        {
            get { return mainFest.IsEncrypted; }
        }

        public void Delete()
        {
            Directory.Delete(filePath, true);
        }

        #endregion

        /// <summary>
        /// Manifest.plist: whether the backup is encrypted, and the phone it came from.
        /// </summary>
        public class BackupManifest
        {
            public bool IsEncrypted;
            public LockdownInfo Lockdown;
        }

        public class LockdownInfo
        {
            public string DeviceName;
            public string ProductVersion;
            public string ProductType;
            public string SerialNumber;
            public string UniqueDeviceID;
        }

        /// <summary>
        /// Status.plist: the backup's id and time.
        /// </summary>
        public class BackupStatus
        {
            public string UUID;
            public DateTime Date;
        }
    }
}
