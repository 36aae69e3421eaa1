/*
 * Turns one camera video entry of the backup's photo database into a record. The record copies id,
 * title, path, size and creation time, and derives the file name and extension from the path. Read
 * with a stream copies the backed-up file at Path into the caller's stream on a background thread.
 * Open gives read-only access to the same file. Writing, thumbnails and read-to-path do nothing or
 * throw. Resolution, duration, MIME type, storage medium and category are fixed values.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.IOS;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A camera video of the backup's photo database; Path is the file in the backup that Read
    /// copies.
    /// </summary>
    class Video : DeviceObject<Video.VideoRecord>, IVideo
    {
        public Video(IPhotoInfo cameraVideo)
        {
            Record.id = cameraVideo.Id;
            Record.title = cameraVideo.Title;
            Record.path = cameraVideo.Path;
            Record.filename = System.IO.Path.GetFileName(cameraVideo.Path);
            // The extension is kept without its dot and in its original case, so "IMG_0001.MOV"
            // gives "MOV". A path with no extension gives "".
            Record.extension = System.IO.Path.GetExtension(cameraVideo.Path).TrimStart('.');
            Record.fileSize = cameraVideo.Size;
            // The creation time also serves as ModifiedTime; no separate modification time is
            // kept.
            Record.addedTime = cameraVideo.CreateTime;
        }

        /// <summary>
        /// Copies the file into destStream on a pool thread.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            // The task captures Path as it is now, so a later change to Path does not affect this
            // copy.
            ReadStreamFileAsyncTask task = new ReadStreamFileAsyncTask(this.Path, destStream, completed, null, userState);
            // The method returns as soon as the work is queued, before the copy ends. Callers must
            // rely on the returned task or the completed handler to know when destStream is
            // filled.
            new VoidReturnHandler(task.Execute).BeginInvoke(ia => { }, completed);
            return task;
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            // No copy to a path is made; callers get null instead of a task.
            return null;
        }

        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            // access and options are ignored. The file is always opened read-only with
            // FileMode.Open, so a missing file throws. File.Open with these arguments shares
            // nothing, so other opens of the file fail until this stream is closed.
            return File.Open(Path, FileMode.Open, FileAccess.Read);
        }

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            // Writing is not supported: no task is returned.
            return null;
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Both Id members return the same record id; this one boxes it as an object.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        public int Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string FileName
        {
            get { return Record.filename; }
        }

        /// <summary>
        /// Setting Path changes which file Read and Open use, but FileName and Extension stay as
        /// derived in the constructor.
        /// </summary>
        public string Path
        {
            get { return Record.path; }
            set { Record.path = value; }
        }

        public string Extension
        {
            get { return Record.extension; }
        }

        public long Size
        {
            get { return Record.fileSize; }
        }

        public DateTime AddedTime
        {
            get { return Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.addedTime; }
        }

        public string MimeType
        {
            get { return null; }
        }

        public StoreMedium StoreMedium
        {
            get { return StoreMedium.Memory; }
        }

        public MediaType MediaType
        {
            get { return MediaType.Video; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        public MediaCategoryType Category
        {
            get { return MediaCategoryType.CameraVideo; }
        }

        /// <summary>
        /// Neither resolution nor duration is read from the file: they are always Size.Empty and 0.
        /// </summary>
        public System.Drawing.Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }

        public double Duration
        {
            get { return 0; }
        }

        /// <summary>
        /// Artist, Album, Genre and Year live outside the record and are never filled from the
        /// photo database.
        /// </summary>
        public string Artist { get; set; }

        public string Album { get; set; }

        public string Genre { get; set; }

        public int Year { get; set; }

        /// <summary>
        /// Its fields are written only by the Video constructor.
        /// </summary>
        internal class VideoRecord : DataRecord
        {
            public int id;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public long fileSize;
            public DateTime addedTime;
        }
    }
}
