using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Collections.Generic;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// Finds the iTunes backups of this computer and opens its iTunes library for music mode, and
    /// keeps the music and playlists chosen for a transfer.
    /// </summary>
    public static class BackupDiretoryManager
    {
        private static readonly string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>
        /// The folder iTunes keeps its backups in, one folder a backup (a setting).
        /// </summary>
        public static string BackupRoot = System.IO.Path.Combine(home, "Library/Application Support/MobileSync/Backup");

        /// <summary>
        /// The folder of this computer's iTunes library (a setting).
        /// </summary>
        public static string ITunesFolder = System.IO.Path.Combine(home, "Music/iTunes");

        internal static List<PlayListInfo> PlayList = new List<PlayListInfo>();
        internal static List<long> TransferPlaylistIds = new List<long>();
        internal static Dictionary<MusicDetail, bool> TransferMusics = new Dictionary<MusicDetail, bool>();

        /// <summary>
        /// Every folder under BackupRoot that holds a Manifest.plist; none when the root is missing.
        /// </summary>
        public static IBackupFileInfo[] GetAllBackupDiretoryInfo()
        {
            List<IBackupFileInfo> list = new List<IBackupFileInfo>();
            if (Directory.Exists(BackupRoot))
            {
                foreach (string dir in Directory.GetDirectories(BackupRoot))
                {
                    if (File.Exists(System.IO.Path.Combine(dir, "Manifest.plist")))
                    {
                        list.Add(new BackupDiretoryInfo(dir));
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Opens the iTunes library as a music-mode device and loads it; its playlists start with
        /// the "All" list.
        /// </summary>
        public static MusicDevice GetMusicDevice()
        {
            iTunesBackupDevice device = new iTunesBackupDevice(new BackupDiretoryInfo(ITunesFolder), true);
            device.Connect();
            device.MusicManager.Load(null, null).WaitDone();
            return new MusicDevice(device, PlayList.ToArray());
        }

        /// <summary>
        /// The songs chosen (true) for the transfer; the music manager lists only those.
        /// </summary>
        public static void SetTransferMusics(Dictionary<MusicDetail, bool> musics)
        {
            TransferMusics = new Dictionary<MusicDetail, bool>(musics);
        }
    }

    /// <summary>
    /// Base for items read from a backup folder. The folder is read-only, so saving never writes
    /// anything and only hands back a task that is already done.
    /// </summary>
    internal abstract class DeviceObject<T> : DataItem<T>
        where T : class, ICloneable, new()
    {
        /// <summary>
        /// Returns a finished task with a false result, and passes the caller's completion handler
        /// and state through.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        { return new DummyAsyncTask(false, completed, userState); }
    }

    /// <summary>
    /// File access over the backup folder. Only property-list loading works; every other member
    /// throws NotImplementedException, so callers must not rely on general file operations.
    /// </summary>
    internal class FileManager : IFileManager
    {
        private iTunesBackupDevice device;
        /// <summary>
        /// Private lock so that only one property-list file is opened and parsed at a time.
        /// </summary>
        private object syncObject = new object();

        #region construct
        /// <summary>
        /// 初始化类<see cref="FileManager"/>的实例
        /// </summary>
        /// <param name="device"></param>
        public FileManager(iTunesBackupDevice device)
        {
            this.device = device;
        }
        #endregion

        /// <summary>
        /// Typed wrapper over LoadPList. A missing or empty file gives default(T), which is null
        /// for reference types.
        /// </summary>
        public T LoadPList<T>(string fileName)
        {
            object val = LoadPList(fileName, typeof(T));
            if (val != null)
            {
                // A direct cast, so an InvalidCastException is thrown if the deserializer built a
                // type other than T.
                return (T)val;
            }

            return default(T);
        }

        /// <summary>
        /// Resolves fileName against the backup folder path. Returns null when the file does not
        /// exist or does not parse to a dictionary.
        /// </summary>
        public object LoadPList(string fileName, Type typeInfo)
        {
            NSDictionary info = null;

            // 锁定对象
            object lockObj = syncObject;
            // Only opening and parsing the file is locked; deserialization runs outside the lock
            // on this call's own dictionary.
            Monitor.Enter(lockObj);
            try
            {
                FileInfo file = new FileInfo(System.IO.Path.Combine(device.BackupDiretoryInfo.FilePath, fileName));
                // A missing file is not an error here; it leaves info null, and null is returned.
                if (file.Exists)
                {
                    using (Stream stream = file.OpenRead())
                    {
                        info = NSDictionary.FromStream(stream);
                    }
                }
            }
            finally
            {
                // 退出对象锁定
                Monitor.Exit(lockObj);
            }

            if (info != null)
            {
                PListSerializer s = new PListSerializer();
                return s.Deserialize(info, typeInfo);
            }

            return null;
        }

        #region 文件管理功能相关方法

        /// <summary>
        /// 写入文件到设备
        /// </summary>
        /// <param name="deviceFile"></param>
        /// <param name="sourceStream"></param>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask WriteFile(string deviceFile, System.IO.Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 从设备读取文件并输出到指定流
        /// </summary>
        /// <param name="deviceFile"></param>
        /// <param name="destStream"></param>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask ReadFile(string deviceFile, System.IO.Stream destStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 从设备读取文件并输出到指定路径
        /// </summary>
        /// <param name="deviceFile"></param>
        /// <param name="destPath"></param>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask ReadFile(string deviceFile, string destPath, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="deviceFile"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public System.IO.Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            throw new NotImplementedException();
        }

        public bool Delete(string path)
        {
            throw new NotImplementedException();
        }

        public bool Rename(string ExistingFileName, string newFileName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="srcFileName"></param>
        /// <param name="destFileName"></param>
        /// <param name="copy"></param>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public long FileSize(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool CreateDirectory(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="path"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public bool DeleteDirectory(string path, bool recursive)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 文件或文件夹是否存在
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool Exists(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo GetFileInfo(string path)
        {
            throw new NotImplementedException();
        }

        public string GetFileMd5(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 取目录下的文件列表
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public IDeviceFileInfo[] GetFiles(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 取目录下的子目录列表
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public IDeviceFileInfo[] GetDirectories(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            throw new NotImplementedException();
        }

        public bool IsDirectory(string path)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(System.IO.Stream stream, string path, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Search(
            string path,
            string key,
            SyncCompletedHandler callback,
            SyncPageReadHandler pageCompleted,
            object userState)
        {
            throw new NotImplementedException();
        }

        public IDevicePath Path
        {
            get { throw new NotImplementedException(); }
        }
        #endregion
    }
}
