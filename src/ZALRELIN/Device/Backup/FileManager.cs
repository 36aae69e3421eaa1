/*
 * Presents a backup archive held by a BackupDevice as a device file system. Property-list files
 * are read into objects and written back through PListSerializer. Byte transfers between local
 * files or caller streams and archive entries run as AsyncTask work items started on the device's
 * AsyncChannel, and all of them go through CopyStream. Loading, saving, transfers, Open, Delete
 * and CreateDirectory hold a lock on ArchiveInfo.SyncRoot, so these archive operations run one at
 * a time. Listings wrap archive entries in the nested DeviceFileInfo and DeviceDirInfo adapters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Diagnostics;

using ZALRELIN.Serialization;
using ZALRELIN.Device.Backup.Archive;

namespace ZALRELIN.Device.Backup
{
    internal class FileManager : IFileManager
    {
        /// <summary>
        /// These are upper bounds on the copy buffer; CopyStream lowers them for small sources.
        /// </summary>
        const int defaultWriteBufferSize = 65536;
        const int defaultReadBufferSize = 131072;

        /// <summary>
        /// Supplies both the archive and the async channel; the two private properties below read
        /// them from it on every access instead of caching them.
        /// </summary>
        private BackupDevice device;

        public FileManager(BackupDevice device)
        {
            this.device = device;

        }

        /// <summary>
        /// Static, so every FileManager instance returns this same path helper from the Path
        /// property.
        /// </summary>
        static DevicePath devicePath = new DevicePath();

        private ArchiveInfo ArchiveInfo
        {
            get { return device.Archive; }
        }
        private AsyncChannel AsyncChannel
        {
            get { return device.AsyncChannel; }
        }

        #region IFileManager Members

        /// <summary>
        /// Returns default(T) when the entry is missing. A non-null result that is not a T throws
        /// InvalidCastException at the cast.
        /// </summary>
        public T LoadPList<T>(string fileName)
        {
            object obj = LoadPList(fileName, typeof(T));
            if (obj != null)
            {
                return (T)obj;
            }
            return default(T);
        }
        /// <summary>
        /// Reads and parses the entry while holding the archive lock, then deserializes after
        /// releasing it, so the lock covers only archive I/O. Returns null when the entry does not
        /// exist.
        /// </summary>
        public object LoadPList(string fileName, Type typeInfo)
        {
            NSDictionary directory = null;
            lock (ArchiveInfo.SyncRoot)
            {

                ArchiveFileInfo archFile = ArchiveInfo.GetFileInfo(fileName);
                if (archFile.Exists)
                {
                    using (Stream stream = archFile.OpenRead())
                    {
                        directory = NSDictionary.FromStream(stream);
                    }
                }
            }

            if (directory != null)
            {
                PListSerializer ser = new PListSerializer();
                return ser.Deserialize(directory, typeInfo);
            }
            return null;
        }

        /// <summary>
        /// Fills the caller's existing object instead of creating one. If the entry is missing,
        /// content is left untouched and no error is raised.
        /// </summary>
        public void LoadPList(string fileName, Type typeInfo, object content)
        {
            NSDictionary directory = null;
            lock (ArchiveInfo.SyncRoot)
            {

                ArchiveFileInfo archFile = ArchiveInfo.GetFileInfo(fileName);
                if (archFile.Exists)
                {
                    using (Stream stream = archFile.OpenRead())
                    {
                        directory = NSDictionary.FromStream(stream);
                    }
                }
            }

            if (directory != null)
            {
                PListSerializer ser = new PListSerializer();
                ser.Deserialize(directory, content, typeInfo);
            }
        }

        public bool SavePList(string fileName, object content)
        {
            // Uses the runtime type of content, so passing null content throws
            // NullReferenceException here.
            return SavePList(fileName, content.GetType(), content);
        }
        public bool SavePList(string fileName, Type contentType, object content)
        {
            // Serialization happens before the lock is taken, so the lock covers only creating and
            // writing the archive entry.
            PListSerializer ser = new PListSerializer();
            NSDictionary directory = new NSDictionary();
            ser.Serialize(directory, contentType, content);
            lock (ArchiveInfo.SyncRoot)
            {
                ArchiveFileInfo archFile = ArchiveInfo.GetFileInfo(fileName);
                using (Stream stream = archFile.Create())
                {

                    directory.Save(stream);
                }
            }
            // Always returns true; failures from the serializer or the archive surface as
            // exceptions.
            return true;
        }

        public IAsyncTask WriteFile(string deviceFile, string pcFile, SyncCompletedHandler completed, object userState)
        {
            AsyncTaskWorkCallback work = delegate(AsyncTask task, object state)
            {
                // The local file is opened inside the work delegate, so it opens when the channel
                // runs the task, and it is closed once the copy ends. A missing file therefore
                // fails inside the task, not in this call.
                using (Stream sourceStream = File.OpenRead(pcFile))
                {
                    return WriteStream(task, deviceFile, sourceStream);
                }

            };
            AsyncTask transTask = new AsyncTask(work, null, completed, userState);
            AsyncChannel.Start(transTask);
            return transTask;
        }

        /// <summary>
        /// The caller keeps ownership of sourceStream; it is not disposed here and must stay open
        /// until the task completes.
        /// </summary>
        public IAsyncTask WriteFile(string deviceFile, Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            AsyncTaskWorkCallback work = delegate(AsyncTask task, object state)
            {
                return WriteStream(task, deviceFile, sourceStream);

            };
            AsyncTask transTask = new AsyncTask(work, null, completed, userState);
            AsyncChannel.Start(transTask);
            return transTask;
        }

        private bool WriteStream(AsyncTask task, string deviceFile, Stream sourceStream)
        {
            // The lock is held for the whole copy, so any other locked archive operation waits
            // until the transfer finishes or is cancelled.
            lock (ArchiveInfo.SyncRoot)
            {
                using (Stream destStream = ArchiveInfo.Create(deviceFile))
                {
                    return CopyStream(task, sourceStream, destStream, defaultWriteBufferSize);
                }
            }
        }

        /// <summary>
        /// Copies in chunks, reports whole-number progress and ends when the source is exhausted or
        /// the task is cancelled. The source must report Length, so it has to be seekable.
        /// </summary>
        private bool CopyStream(AsyncTask task, Stream sourceStream, Stream destStream, int bufferSize)
        {
            long totalLength = sourceStream.Length;
            // The buffer is capped at a quarter of the source, but never below 8192 bytes.
            // Example: a 20000-byte source gives max(8192, 5000) = 8192, so a 65536 write buffer
            // shrinks to 8192. A 1000000-byte source gives 250000, so 65536 is kept.
            long maxSize = Math.Max(1024 * 8, totalLength / 4);
            if (bufferSize > maxSize)
            {
                bufferSize = (int)maxSize;
            }
            byte[] buffer = new byte[bufferSize];
            int n;
            long curLen = 0;
            int percent = 0;
            // Cancellation is checked before each read, so the chunk in progress is always written
            // before the loop stops. An empty source returns 0 on the first read, so the division
            // below never runs with a zero length.
            while (!task.IsCancelled && (n = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                destStream.Write(buffer, 0, n);
                curLen += n;
                // The multiply is done in long to avoid overflow on large files. Example: 3000 of
                // 8000 bytes gives 300000 / 8000 = 37.
                int curPercent = (int)(curLen * 100 / totalLength);
                // Progress is reported only when the whole percent rises, so a copy sends at most
                // 100 progress calls whatever the chunk count.
                if (curPercent > percent)
                {
                    percent = curPercent;
                    task.OnProgress(percent);
                }
            }
            // Flushes whatever was written, including a partial copy after cancellation.
            destStream.Flush();

            // Returns true even when cancelled; the caller can tell a cancelled copy only from the
            // task's state.
            return true;
        }

        /// <summary>
        /// destStream stays owned by the caller and is not disposed by the task.
        /// </summary>
        public IAsyncTask ReadFile(string deviceFile, Stream destStream, SyncCompletedHandler completed, object userState)
        {
            AsyncTaskWorkCallback work = delegate(AsyncTask task, object state)
            {
                return ReadStream(task, deviceFile, destStream);
            };
            AsyncTask transTask = new AsyncTask(work, null, completed, userState);
            AsyncChannel.Start(transTask);
            return transTask;
        }

        private bool ReadStream(AsyncTask task, string deviceFile, Stream destStream)
        {
            lock (ArchiveInfo.SyncRoot)
            {
                using (Stream sourceStream = ArchiveInfo.OpenRead(deviceFile))
                {
                    // The archive entry is the source here, so its Length sets the buffer cap and
                    // the progress scale.
                    return CopyStream(task, sourceStream, destStream, defaultReadBufferSize);
                }
            }
        }

        public IAsyncTask ReadFile(string deviceFile, string destPath, SyncCompletedHandler completed, object userState)
        {
            AsyncTaskWorkCallback work = delegate(AsyncTask task, object state)
            {
                // File.Create runs when the task starts and overwrites any existing local file at
                // destPath. The file is closed when the copy ends.
                using (FileStream destStream = File.Create(destPath))
                {
                    return ReadStream(task, deviceFile, destStream);
                }
            };
            AsyncTask transTask = new AsyncTask(work, null, completed, userState);
            AsyncChannel.Start(transTask);
            return transTask;
        }

        /// <summary>
        /// WriteOnly creates the entry; every other access value opens it for reading only. The
        /// stream is returned after the lock is released, so the caller must dispose it and uses it
        /// without the lock.
        /// </summary>
        public Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            lock (ArchiveInfo.SyncRoot)
            {
                ArchiveFileInfo archFile = ArchiveInfo.GetFileInfo(deviceFile);
                switch (mode)
                {
                    case FileStreamAccess.WriteOnly:
                        return archFile.Create();
                    default:
                        return archFile.OpenRead();
                }
            }
        }

        public bool Delete(String path)
        {
            lock (ArchiveInfo.SyncRoot)
            {
                ArchiveFileInfo archFile = ArchiveInfo.GetFileInfo(path);
                // Existence is captured before deleting, so the result tells whether anything was
                // there. Delete is called either way.
                bool r = archFile.Exists;
                archFile.Delete();
                return r;
            }
        }

        public bool Rename(string ExistingFileName, string newFileName)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unlike the transfer paths, this and Exists read the archive without taking the lock.
        /// </summary>
        public long FileSize(String path)
        {
            ArchiveFileInfo archFile = ArchiveInfo.GetFileInfo(path);
            return archFile.Length;
        }
        /// <summary>
        /// Returns true both when the directory is created and when it already exists. Any
        /// exception is written to Trace and turned into false instead of being thrown.
        /// </summary>
        public bool CreateDirectory(String path)
        {
            try
            {
                lock (ArchiveInfo.SyncRoot)
                {
                    ArchiveDirectoryInfo archDir = ArchiveInfo.GetDirectoryInfo(path);
                    if (!archDir.Exists)
                    {
                        archDir.Create();
                    }
                    return true;
                }
            }
            catch (Exception err)
            {
                Trace.WriteLine("Create Directory Error: " + err.Message);
            }
            return false;
        }
        public bool DeleteDirectory(String path, bool recursive)
        {
            return true;
        }
        public bool Exists(String path)
        {
            ArchiveFileInfo archFile = ArchiveInfo.GetFileInfo(path);
            return archFile.Exists;
        }
        /// <summary>
        /// Wraps the entry without checking that it exists; callers should check Exists first.
        /// </summary>
        public IDeviceFileInfo GetFileInfo(string path)
        {
            return new DeviceFileInfo(ArchiveInfo.GetFileInfo(path));
        }
        public string GetFileMd5(string path)
        {
            throw new NotSupportedException();
        }

        
        /// <summary>
        /// Lists only the immediate children of path, not entries in subdirectories.
        /// </summary>
        public IDeviceFileInfo[] GetFiles(string path)
        {
            List<DeviceFileInfo> list = new List<DeviceFileInfo>();
            foreach (ArchiveFileInfo item in ArchiveInfo.GetFiles(path, SearchOption.TopDirectoryOnly))
            {
                list.Add(new DeviceFileInfo(item));
            }
            return list.ToArray();
        }
        public IDeviceFileInfo[] GetDirectories(string path)
        {
            List<DeviceDirInfo> list = new List<DeviceDirInfo>();
            foreach (ArchiveDirectoryInfo item in ArchiveInfo.GetDirectories(path, SearchOption.TopDirectoryOnly))
            {
                list.Add(new DeviceDirInfo(item));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Directories are added before files, so callers see all folders first in the returned
        /// array.
        /// </summary>
        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            List<IDeviceFileInfo> list = new List<IDeviceFileInfo>();
            foreach (ArchiveDirectoryInfo item in ArchiveInfo.GetDirectories(path, SearchOption.TopDirectoryOnly))
            {
                list.Add(new DeviceDirInfo(item));
            }
            foreach (ArchiveFileInfo item in ArchiveInfo.GetFiles(path, SearchOption.TopDirectoryOnly))
            {
                list.Add(new DeviceFileInfo(item));
            }
            return list.ToArray();
        }
        public bool IsDirectory(string path)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask GetThumbnail(Stream stream, string path, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IDeviceFileSystem Members

        public IDevicePath Path
        {
            get { return FileManager.devicePath; }
        }

        #endregion

        /// <summary>
        /// Path helper for archive paths: the separator is always a forward slash, and joining is
        /// delegated to Util.PathCombile.
        /// </summary>
        class DevicePath : IDevicePath
        {
            public DevicePath()
            {
            }

            #region IDevicePath Members

            public string Combine(string path1, string path2)
            {
                return Util.PathCombile(path1, path2);
            }

            public char DirectorySeparatorChar
            {
                get { return '/'; }
            }

            #endregion
        }

        /// <summary>
        /// Read-only adapter from an archive file entry to IDeviceFileInfo. Attributes are always
        /// Archive and IsFolder is always false. LastWriteTime reports the entry's creation time,
        /// because no separate write time is read.
        /// </summary>
        internal class DeviceFileInfo : IDeviceFileInfo
        {
            private ArchiveFileInfo archInfo;

            public DeviceFileInfo(ArchiveFileInfo archInfo)
            {
                this.archInfo = archInfo;
            }
            #region IDeviceFileInfo Members

            public string Path
            {
                get { return archInfo.FullName; }
            }

            public FileAttribute FileAttributes
            {
                get { return FileAttribute.Archive; }
            }

            public bool IsFolder
            {
                get { return false; }
            }

            public DateTime LastWriteTime
            {
                get { return archInfo.CreationTime; }
            }

            public string ShortCutPath
            {
                get { return String.Empty; }
            }

            public bool HasChildFolder
            {
                get { return false; }
            }

            #endregion

            #region IFileFolderInfo Members

            public string Name
            {
                get { return archInfo.Name; }
            }

            public long Length
            {
                get { return archInfo.Length; }
            }

            public DateTime CreationTime
            {
                get
                {
                    return archInfo.CreationTime;
                }
            }

            #endregion
        }

        /// <summary>
        /// Read-only adapter from an archive directory entry to IDeviceFileInfo. Length is always
        /// 0, HasChildFolder is always false and ShortCutPath repeats the full name. Both time
        /// properties report the directory's creation time.
        /// </summary>
        internal class DeviceDirInfo : IDeviceFileInfo
        {
            private ArchiveDirectoryInfo archInfo;

            public DeviceDirInfo(ArchiveDirectoryInfo archInfo)
            {
                this.archInfo = archInfo;
            }
            #region IDeviceFileInfo Members

            public string Path
            {
                get { return archInfo.FullName; }
            }

            public FileAttribute FileAttributes
            {
                get { return FileAttribute.Archive; }
            }

            public bool IsFolder
            {
                get { return true; }
            }

            public DateTime LastWriteTime
            {
                get { return archInfo.CreationTime; }
            }

            public string ShortCutPath
            {
                get { return archInfo.FullName; }
            }

            public bool HasChildFolder
            {
                get { return false; }
            }

            #endregion

            #region IFileFolderInfo Members

            public string Name
            {
                get { return archInfo.Name; }
            }

            public DateTime CreationTime
            {
                get
                {
                    return archInfo.CreationTime;
                }
            }

            public long Length
            {
                get { return 0; }
            }

            #endregion
        }
    }
}
