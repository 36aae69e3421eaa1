/*
 * Reads property-list files from the backup directory and converts them into typed objects. The
 * file is opened and parsed under a lock, and deserialization with PListSerializer runs after the
 * lock is released.
 */
using System;
using System.IO;
using ZALRELIN.Device.Backup;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iCloudBackup
{
    internal partial class FileManager : IFileManager
    {
        iCloudBackupDevice device;
        Object syncObject = new Object();

        public FileManager(iCloudBackupDevice device)
        {
            this.device = device;
        }

        public T LoadPList<T>(string fileName)
        {
            // A missing file yields default(T), for example null for a class or 0 for int; a
            // result of another type makes the cast throw.
            object value = LoadPList(fileName, typeof(T));
            if (value != null)
                return ((T)value);
            return default(T);
        }

        public Object LoadPList(string fileName, Type typeInfo)
        {
            NSDictionary dict = null;
            lock (syncObject)
            {
                // fileName is taken relative to the backup directory's FilePath.
                FileInfo fileInfo = new System.IO.FileInfo(System.IO.Path.Combine(device.BackupDiretoryInfo.FilePath, fileName));
                if (fileInfo.Exists)
                {
                    using (System.IO.Stream fileStream = fileInfo.OpenRead())
                    {
                        dict = NSDictionary.FromStream(fileStream);
                    }
                }
            }
            if (dict != null)
            {
                PListSerializer serializer = new PListSerializer();
                return serializer.Deserialize(dict, typeInfo);
            }
            return null;
        }
    }
}
