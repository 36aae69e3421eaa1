/*
 * Models one photo or video from the device photo database as a data item whose values sit in a
 * PhotoRecord. An item is filled either from an explicit name, path, time and type, or from an
 * IPhotoInfo through Assign. Assign also maps the database photo type onto a MediaType and marks
 * the item as held in storage. Reading content goes straight to the file at Path. The folder id,
 * photo manager and photo database are reached through the parent PhotoFolder, so Parent must be
 * set before they are used.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class Photo : DataItem<Photo.PhotoRecord>, IPhoto
    {
        private PhotoFolder folder;
        private MediaAttributes attrs;

        /// <summary>
        /// Flags the item NewAdded and leaves id at 0. Filename and extension are split from path:
        /// "a/b/IMG_1.JPG" gives "IMG_1.JPG" and "JPG", without the dot.
        /// </summary>
        public Photo(string name, string path, DateTime createTime, MediaType mediaType)
        {
            this.attrs = MediaAttributes.NewAdded;

            this.Record =  new PhotoRecord
                {
                    name = name,
                    filename = System.IO.Path.GetFileName(path),
                    extension = System.IO.Path.GetExtension(path).TrimStart(new char[] {'.'}),
                    path = path,
                    addedTime = createTime,
                    type = mediaType
                };
        }

        /// <summary>
        /// Like the constructor above but with a known id; attributes keep their default, so this
        /// item is not flagged NewAdded.
        /// </summary>
        public Photo(int id, string name, string path, DateTime createTime, MediaType mediaType)
        {
            this.Record = new PhotoRecord
                {
                    id = id,
                    name = name,
                    filename = System.IO.Path.GetFileName(path),
                    extension = System.IO.Path.GetExtension(path).TrimStart(new char[] {'.'}),
                    path = path,
                    addedTime = createTime,
                    type = mediaType
                };
        }

        public Photo(Syromex.IOSDatabase.Photos.IPhotoInfo photoInfo)
        {
            this.Assign(photoInfo);
        }

        /// <summary>
        /// Overwrites the record from database info and sets StoreMedium to Storage, unlike the
        /// Memory default of items built from explicit values.
        /// </summary>
        internal void Assign(Syromex.IOSDatabase.Photos.IPhotoInfo photoInfo)
        {
            this.Record.id = photoInfo.Id;
            this.Record.addedTime = photoInfo.CreateTime;
            this.Record.extension = System.IO.Path.GetExtension(photoInfo.Path).TrimStart(new char[] { '.' });
            this.Record.name = photoInfo.Title;
            this.Record.filename = System.IO.Path.GetFileName(photoInfo.Path);

            this.Record.storeMedium = StoreMedium.Storage;
            switch (photoInfo.Type)
            {
                case Syromex.IOSDatabase.Photos.PhotoType.Video:
                    this.Record.type = MediaType.Video;
                    break;
                case Syromex.IOSDatabase.Photos.PhotoType.Photo:
                    this.Record.type = MediaType.Image;
                    break;
                // Any other database type keeps the current MediaType, which is Image for a fresh
                // record.
                default:
                    break;
            }

            // A null or empty database path keeps whatever path the record already had.
            if (!string.IsNullOrEmpty(photoInfo.Path))
            {
                this.Record.path = photoInfo.Path;
            }

            this.Record.photoType = photoInfo.Type;
            this.Record.filesize = photoInfo.Size;
        }

        internal void Assign(int id)
        {
            this.Record.id = id;
        }

        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            // The task copies the file at Path into destStream. Execute runs on a thread-pool
            // thread through the delegate's BeginInvoke, and the task is returned at once so the
            // caller can follow it.
            ReadStreamFileAsyncTask task = new ReadStreamFileAsyncTask(this.Path, destStream, completed, null, userState);
            new VoidReturnHandler(task.Execute).BeginInvoke(_EndExecuteSyncJob, completed);

            return task;
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Ignores access and options and always opens the file at Path read-only; the caller owns
        /// the stream and must dispose it.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.Open(this.Path, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Clears only the NewAdded bit and keeps any other attribute flags.
        /// </summary>
        internal void ResetNewAdded()
        {
            this.attrs &= ~MediaAttributes.NewAdded;
        }

        public PhotoFolder Parent
        {
            get { return this.folder; }
            internal set { this.folder = value; }
        }

        public PhotoManager PhotoManager
        {
            // Null when the photo has no parent folder.
            get { return this.folder != null ? this.folder.PhotoManager : null; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return this.Id; }
        }

        public int Id
        {
            get { return this.Record.id; }
        }

        public string Title
        {
            get
            {
                return this.Record.name;
            }
            set
            {
                this.Record.name = value;
            }
        }

        public string FileName
        {
            get { return this.Record.filename; }
        }

        public string Extension
        {
            get { return this.Record.extension; }
        }

        public string Path
        {
            get
            {
                return this.Record.path;
            }
            set
            {
                this.Record.path = value;
            }
        }

        public long Size
        {
            get
            {
                return this.Record.filesize;
            }
            set
            {
                this.Record.filesize = value;
            }
        }

        public DateTime AddedTime
        {
            get { return this.Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return this.Record.modifiedTime; }
        }

        public PhotoOrientation Orientation
        {
            get { return this.Record.orientation; }
        }

        public Syromex.IOSDatabase.Photos.PhotoType PhotoType
        {
            get { return this.Record.photoType; }
        }

        public int FolderId
        {
            // Needs Parent; a photo outside any folder throws NullReferenceException here.
            get { return this.Parent.Id; }
        }

        public StoreMedium StoreMedium
        {
            get { return this.Record.storeMedium; }
        }

        public MediaType MediaType
        {
            get { return this.Record.type; }
        }

        public string MimeType
        {
            get { return this.Record.mimetype; }
        }

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        public MediaCategoryType Category
        {
            get
            {
                // Videos fall under Visual; every other media type falls under Photo.
                return MediaType == MediaType.Video ? MediaCategoryType.Visual : MediaCategoryType.Photo;
            }
        }

        public Syromex.IOSDatabase.Photos.IPhotoDB PhotoDB
        {
            // Goes through PhotoManager, which is null when there is no parent folder.
            get { return this.PhotoManager.GetPhotoDB(this.FolderId); }
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new System.NotSupportedException();
        }

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Location and resolution are fixed values: 0 for both coordinates and Size.Empty for
        /// resolution.
        /// </summary>
        public double Longitude
        {
            get { return 0; }
        }

        public double Latitude
        {
            get { return 0; }
        }

        public Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }

        /// <summary>
        /// Completion callback passed to BeginInvoke in Read; it does no work.
        /// </summary>
        private static void _EndExecuteSyncJob(IAsyncResult ia)
        {
        }

        /// <summary>
        /// Field storage behind the properties. New records hold Memory storage and Image type
        /// until a constructor or Assign sets them.
        /// </summary>
        public class PhotoRecord : DataRecord
        {
            public int id;
            public string name;
            public string filename;
            public string extension;
            public string path;
            public long filesize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public PhotoOrientation orientation;
            public string mimetype;
            public Syromex.IOSDatabase.Photos.PhotoType photoType;
            public StoreMedium storeMedium = StoreMedium.Memory;
            public MediaType type = MediaType.Image;
        }
    }
}
