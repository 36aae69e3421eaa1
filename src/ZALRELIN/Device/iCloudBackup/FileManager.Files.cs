/*
 * Fills the file half of the FileManager partial class for an iCloud backup with members that
 * throw NotImplementedException at once, the Path getter included. No async task is created, so
 * callers of the task-returning methods get the exception synchronously instead of through their
 * completion handler.
 */
using System;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The file functions of the manager. As for an iTunes backup, only property lists are read from
    /// the backup folder; every other file function throws NotImplementedException.
    /// </summary>
    internal partial class FileManager
    {
        /// <summary>
        /// Throws before reading sourceStream, which stays open and owned by the caller.
        /// </summary>
        public IAsyncTask WriteFile(string deviceFile, Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// destStream is left untouched; the caller still owns and disposes it.
        /// </summary>
        public IAsyncTask ReadFile(string deviceFile, Stream destStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask ReadFile(string deviceFile, string destPath, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// No stream is returned, so there is nothing to dispose.
        /// </summary>
        public Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws instead of returning false, so a caller checking the result must also catch the
        /// exception.
        /// </summary>
        public bool Delete(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// As with Delete, failure surfaces only as an exception, never as false.
        /// </summary>
        public bool Rename(string ExistingFileName, string newFileName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Neither move nor copy happens, and completed is never invoked.
        /// </summary>
        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public long FileSize(string path)
        {
            throw new NotImplementedException();
        }

        public bool CreateDirectory(string path)
        {
            throw new NotImplementedException();
        }

        public bool DeleteDirectory(string path, bool recursive)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Probing for a path throws rather than answering false, so existence checks need a guard.
        /// </summary>
        public bool Exists(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo GetFileInfo(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// No hash is computed; a caller comparing checksums gets the exception.
        /// </summary>
        public string GetFileMd5(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo[] GetFiles(string path)
        {
            throw new NotImplementedException();
        }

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

        public IAsyncTask GetThumbnail(Stream stream, string path, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Neither callback nor pageCompleted runs.
        /// </summary>
        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Even reading the property throws, so anything that evaluates it, such as a debugger
        /// display, will hit the exception.
        /// </summary>
        public IDevicePath Path
        {
            get { throw new NotImplementedException(); }
        }
    }
}
