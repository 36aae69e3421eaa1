/*
 * Describes one BB10 backup file on disk. Name, path, size and creation time come from a FileInfo,
 * while the account id, PIN and OS version are supplied by the caller. The constructor turns the
 * OS version into a VersionKind, and Device lazily creates one BlackBerry10Device bound to this
 * object. Delete retries in the background when the file cannot be removed at once.
 */
using System;
using System.IO;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Archive;
using System.Threading;

namespace ZALRELIN.Device.BlackBerry10
{
    public class BB10BackupFileInfo : IBBBackupFileInfo 
    {
        private FileInfo fileInfo;
        private BlackBerry10Device device;
        private string osVersion;

        public BB10BackupFileInfo(string filePath,string blackberryId,string pin,string osVersion)
        {
            fileInfo = new FileInfo(filePath);
            BlackBerryId = blackberryId;
            DevicePin = pin;
            this.osVersion = osVersion;
            // new Version throws on a string it cannot parse. Only Minor and Build are checked and
            // the major part is ignored: 10.1.0 and 10.2.0 give V10_2_0, 10.2.1 gives V10_2_1, and
            // 10.3.0 gives V10_3_0. Anything else falls to V10_3_1, such as 10.2.2, 10.3.1, or a
            // two-part 10.2 whose Build is -1.
            Version ver = new Version(osVersion);
            if (ver.Minor < 2 || (ver.Minor == 2 && ver.Build == 0))
            {
                ReadKind = VersionKind.V10_2_0;
            }
            else if (ver.Minor == 2 && ver.Build == 1)
            {
                ReadKind = VersionKind.V10_2_1;
            }
            else if (ver.Minor == 3 && ver.Build == 0)
            {
                ReadKind = VersionKind.V10_3_0;
            }
            else
            {
                ReadKind = VersionKind.V10_3_1;
            }
        }

        private VersionKind readKind;
        public VersionKind ReadKind 
        {
            get { return readKind; }
            private set { readKind = value; }
        }

         private string unzipPath;

        public string UnzipDirPath
        {
            get { return unzipPath; }
            internal set { this.unzipPath = value; }
        }

        public string Name
        {
            get { return fileInfo.Name; }
        }

        public string FilePath
        {
            get { return fileInfo.FullName; }
        }

        public DateTime CreationTime
        {
            get { return fileInfo.CreationTime; }
        }

        /// <summary>
        /// If the first delete throws, a timer starts after 2 seconds and retries every second
        /// until the file no longer exists, then disposes itself. Errors in each retry are
        /// swallowed. The timer is kept in a field so it stays referenced while it runs.
        /// </summary>
        public void Delete()
        {
            try
            {
                File.Delete(fileInfo.FullName);
            }
            catch
            {
                timer = new Timer(new TimerCallback((p) => {
                    // Locking on the timer stops overlapping callbacks from checking and deleting
                    // at the same time.
                    lock (timer) {
                        try
                        {
                            if (File.Exists(fileInfo.FullName))
                            {
                                File.Delete(fileInfo.FullName);
                            }
                            else
                            {
                                timer.Dispose();
                            }
                        }
                        catch
                        {
                        }
                    }

                }), null, 2000, 1000);
            }
        }


        /// <summary>
        /// The device is created on first access and cached, so repeated reads return the same
        /// device.
        /// </summary>
        public IMobileDevice Device
        {
            get 
            {
                if (device == null)
                {
                    device = new BlackBerry10Device(this);
                }
                return device;
            }
        }

        public bool IsEncryption
        {
            get { return false; }
        }

        #region IBBBackupFileInfo 成员

        public bool IsBB10Packet
        {
            get { return true; }
        }

        private string blackberryId;

        public string BlackBerryId
        {
            get { return blackberryId; }
            internal set { blackberryId = value; }
        }

        private string devicePin;
        public string DevicePin
        {
            get { return devicePin; }
            private set { devicePin = value; }
        }

        public string OsVersion
        {
            get { return this.osVersion; }
        }

        private bool isLoaded;
        public bool Decompressed
        {
            get { return isLoaded; }
            internal set { isLoaded = value; }
        }

        #endregion


        #region IBackupFileInfo 成员


        public long PackageSize
        {
            get { return fileInfo.Length; }
        }

        #endregion

        private Timer timer;
    }
}
