using System;
using System.IO;

namespace ZALRELIN.Device.BlackBerryBackupDevice.Archive
{
    /// <summary>
    /// A backup file of a BlackBerry older than BB10 (BB7 and before). Only the file is described:
    /// the project holds no reader for that format, so there is no device behind it.
    /// </summary>
    public class BackupFileInfo : IBBBackupFileInfo
    {
        private FileInfo fileInfo;

        public BackupFileInfo(string filePath)
        {
            fileInfo = new FileInfo(filePath);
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

        public IMobileDevice Device
        {
            get { return null; }
        }

        public bool IsEncryption
        {
            get { return false; }
        }

        public void Delete()
        {
            File.Delete(fileInfo.FullName);
        }

        public bool IsBB10Packet
        {
            get { return false; }
        }

        public string BlackBerryId
        {
            get { return string.Empty; }
        }

        public string DevicePin
        {
            get { return string.Empty; }
        }

        public bool Decompressed
        {
            get { return false; }
        }

        public long PackageSize
        {
            get { return fileInfo.Length; }
        }
    }
}
