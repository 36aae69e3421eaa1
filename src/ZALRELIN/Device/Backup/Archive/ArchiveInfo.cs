/*
 * Opens a zip archive on disk, which may be split into segment files, and acts as the root
 * directory of that archive by pointing the inherited archive field at itself. The ZipFile is
 * opened lazily by Initial on first use. Any write operation also begins an update session, so
 * additions and deletions are staged. Flush commits the staged update and closes the file. Dispose
 * calls Flush, but the finalizer does not. The file is opened again on the next use. Read-only
 * access opens an existing file only; write access opens or creates it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
using System.Threading;

namespace ZALRELIN.Device.Backup.Archive
{
    public class ArchiveInfo : ArchiveDirectoryInfo, IDisposable
    {
        /// <summary>
        /// Default compression level, passed on by the shorter constructors.
        /// </summary>
        private const int DefaultComplressLevel = 5;
        /// <summary>
        /// Default segment size, passed on by the shorter constructors to SegmentedFileStream.
        /// </summary>
        private const long DefaultSegmentSize = 0;

        FileAccess access;
        string password;
        int compresslevel;

        private ZipFile zipFile;
        private long segmentSize;
        #region Ctor

        public ArchiveInfo(string path, FileAccess access)
            : this(path, access, String.Empty, DefaultComplressLevel, DefaultSegmentSize)
        {
        }

        public ArchiveInfo(string path, FileAccess access,
            string password)
            : this(path, access, password, DefaultComplressLevel, DefaultSegmentSize)
        {
        }

        public ArchiveInfo(string path, FileAccess access,
            string password, int compresslevel)
            : this(path, access, password, compresslevel, DefaultSegmentSize)
        {
        }

        /// <summary>
        /// Returned by SyncRoot. Flush takes this lock before it commits and closes.
        /// </summary>
        private object syncObject = new object();
        /// <summary>
        /// The base constructor fills FullName, Name and CreationTime from the file path and leaves
        /// archivePath empty at depth 0. Setting archive to this lets the inherited directory
        /// methods query this archive. No file is opened here.
        /// </summary>
        public ArchiveInfo(string path, FileAccess access,
            string password, int compresslevel, long segmentSize)
            : base(path)
        {
            this.archive = this;
            this.access = access;
            this.password = password;
            this.compresslevel = compresslevel;

            this.segmentSize = segmentSize;
        }
        /// <summary>
        /// Calls Dispose(false), which does not flush. An update that was never flushed or disposed
        /// is therefore not committed here.
        /// </summary>
        ~ArchiveInfo()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Only the disposing path flushes, so only Dispose() commits staged changes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Flush();
            }
        }

        #region Overrides
        public override void Create()
        {
            Initial(true);
        }

        /// <summary>
        /// Flushes first so the archive file is closed. It then deletes every segment file that
        /// SegmentedFileStream reports for the path.
        /// </summary>
        public override void Delete()
        {
            Flush(); ;

            System.IO.FileInfo[] fileInfos = SegmentedFileStream.GetSegmentFiles(new System.IO.FileInfo(FullName));

            foreach (System.IO.FileInfo fileInfo in fileInfos)
            {
                fileInfo.Delete();
            }
        }
        #endregion

        /// <summary>
        /// False when committing or closing failed (the error is traced); true otherwise.
        /// </summary>
        public bool Flush()
        {
            // The field is copied and set to null before committing, so the next operation reopens
            // the file instead of reusing this ZipFile. This holds even when commit or close
            // throws, in which case the error is traced and false is returned. If another thread
            // holds SyncRoot, TryEnter fails and the method returns true without closing anything.
            ZipFile zipFile = this.zipFile;
            if (zipFile != null)
            {
                if (Monitor.TryEnter(SyncRoot))
                {
                    try
                    {
                        this.zipFile = null;
                        if (zipFile.IsUpdating)
                        { //关闭时，提交对压缩包的更改
                            zipFile.CommitUpdate();
                        }

                        zipFile.Close();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("Close ArchiveInfo Error: " + e.Message);
                        return false;
                    }
                    finally
                    {
                        Monitor.Exit(SyncRoot);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The stream and ZipFile are created only when none is open. forWrite then starts an
        /// update session unless one is already running, so reads never start one.
        /// </summary>
        private void Initial(bool forWrite)
        {
            if (zipFile == null)
            { //首次初始化文件，从文件中读取每一个文件的索引与文件夹信息
                FileShare fileShare = FileShare.Read;
                FileMode fileMode = FileMode.OpenOrCreate;
                // Write access uses OpenOrCreate and shares the file for reading only.
                if ((access & FileAccess.Write) != FileAccess.Write)
                {
                    fileShare = FileShare.ReadWrite; //允许在读的过程中，其它进程写
                    fileMode = FileMode.Open; //避免在文件不存在时自动创建文件
                }

                // The stream spans the segment files of FullName, split by segmentSize. The
                // password is applied to every entry the ZipFile reads or writes.
                System.IO.Stream stream = new SegmentedFileStream(FullName, fileMode, access, fileShare, segmentSize);
                zipFile = new ZipFile(stream);
                zipFile.Password = password;
            }

            if (forWrite)
            {
                if (!zipFile.IsUpdating)
                {
                    zipFile.BeginUpdate();
                }
            }
        }

        /// <summary>
        /// Returns a snapshot array of the entries as the ZipFile lists them. Callers such as
        /// Exists and the listing methods scan it in full on each call.
        /// </summary>
        internal ZipEntry[] GetEntries()
        {
            Initial(false);

            List<ZipEntry> list = new List<ZipEntry>();
            foreach (ZipEntry entry in zipFile)
            {
                list.Add(entry);
            }

            return list.ToArray();
        }
        internal ZipEntry GetEntry(string entryName)
        {
            Initial(false);

            return zipFile.GetEntry(entryName);
        }
        #region Operations
        /// <summary>
        /// Starts an update session and stages the removal of the named entry, which is written on
        /// Flush. The result of zipFile.Delete is not checked.
        /// </summary>
        public void Delete(string entryName)
        {
            Initial(true);

            bool result = zipFile.Delete(entryName);
        }

        /// <summary>
        /// Throws MobileFileNotFoundException, carrying the archive's own path, when either the
        /// archive file or the entry is missing. Passing true to FindEntry makes the entry lookup
        /// ignore case. The returned stream carries the entry's uncompressed size.
        /// </summary>
        public Stream OpenRead(string entryName)
        {
            if (!Exists)
            {
                throw new MobileFileNotFoundException(FullName);
            }
            Initial(false);

            int index = zipFile.FindEntry(entryName, true);
            if (index >= 0)
            {
                return new EntryInputStream(zipFile.GetInputStream(index), zipFile[index].Size);
            }
            else
            {
                throw new MobileFileNotFoundException(FullName);
            }
        }
        /// <summary>
        /// Starts an update session, then adds the entry with Deflate compression.
        /// </summary>
        public Stream Create(string entryName)
        {
            Initial(true);

            return zipFile.AddStream(entryName, CompressionMethod.Deflated);
        }

        /// <summary>
        /// SharpZipLib reads an added data source when the update is committed. sourceStream must
        /// therefore stay readable until Flush runs.
        /// </summary>
        public void Create(Stream sourceStream, string entryName)
        {
            Initial(true);

            zipFile.Add(new StaticDataSource(sourceStream), entryName, CompressionMethod.Deflated);
        }

        /// <summary>
        /// Starts an update session, then stages a directory entry.
        /// </summary>
        internal void AddDirectory(string entryName)
        {
            Initial(true);

            zipFile.AddDirectory(entryName);
        }
        #endregion

        #region Directory And File Search
        /// <summary>
        /// Resolves path from the archive root with "/" appended, for example "Apps" to "Apps/".
        /// Returns an empty array when no such directory entry exists.
        /// </summary>
        public ArchiveDirectoryInfo[] GetDirectories(string path,
            SearchOption searchOption)
        {
            ArchiveDirectoryInfo info = GetDirectoryInfo(path);
            if (info.Exists)
            {
                return info.GetDirectories(searchOption);
            }
            return new ArchiveDirectoryInfo[0];
        }

        /// <summary>
        /// Works like GetDirectories but lists files, and returns an empty array when the directory
        /// entry is missing.
        /// </summary>
        public ArchiveFileInfo[] GetFiles(string path, SearchOption searchOption)
        {
            ArchiveDirectoryInfo info = GetDirectoryInfo(path);
            if (info.Exists)
            {
                return info.GetFiles(searchOption);
            }
            return new ArchiveFileInfo[0];
        }
        #endregion

        #region About Object Property
        public string Password
        {
            get { return password; }
        }

        /// <summary>
        /// Replaces the directory-entry check with a plain check that the file at FullName exists
        /// on disk. A null FullName gives false.
        /// </summary>
        public override bool Exists
        {
            get
            {
                return FullName != null ? File.Exists(FullName) : false;
            }
        }

        /// <summary>
        /// False while no ZipFile is open, because the field is null until Initial runs and again
        /// after Flush.
        /// </summary>
        public bool IsUpdating
        {
            get
            {
                if (zipFile != null)
                    return zipFile.IsUpdating;
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return syncObject;
            }
        }
        #endregion

        /// <summary>
        /// Read from the file system on each call, using the file at FullName.
        /// </summary>
        public DateTime ModifiedTime
        {
            get
            {
                return File.GetLastWriteTime(FullName);
            }
        }
    }
}
