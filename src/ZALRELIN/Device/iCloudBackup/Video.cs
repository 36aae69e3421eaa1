/*
 * Represents one video file from an iCloud backup as a media item whose state sits in a nested
 * VideoRecord held by the DataItem base. Instances are built from a file path, from explicit name
 * parts, or from camera photo info. The property accessors read and write the record's fields
 * directly. Content is read through the file at Path, either as an asynchronous copy into a
 * caller's stream or as a read-only stream the caller opens.
 */
using System;
using System.IO;
using Syromex.iTunes;
using System.Drawing;
using ZALRELIN.Device.IOS;
using ZALRELIN.Conversion;
using Syromex.IOSDatabase.Photos;
using ZALRELIN.Device.iTunesBackupDevice;
using track = Syromex.iTunes.Track;

namespace ZALRELIN.Device.iCloudBackup
{
    class Video : DataItem<Video.VideoRecord>, IVideo
    {
        private VideoFolder folder;
        /// <summary>
        /// Reported by Attributes; the two path-based constructors set it to Readable, while the
        /// photo-info constructor leaves it at the enum's default value.
        /// </summary>
        private MediaAttributes attrs;

        public Video(string path, MediaCategoryType category)
        {
            Record = new VideoRecord();
            Record.path = path;
            // For "/backup/clip.MOV" this gives title "clip" and filename "clip.MOV", and once the
            // leading dot is trimmed the extension is "MOV"; the extension keeps its case.
            Record.title = System.IO.Path.GetFileNameWithoutExtension(path);
            Record.filename = System.IO.Path.GetFileName(path);
            Record.extension = System.IO.Path.GetExtension(path).TrimStart('.');
            Record.category = category;
            attrs = MediaAttributes.Readable;
        }

        /// <summary>
        /// Takes each name part as given, so title and extension need not match localpath; the
        /// camera-roll loader in VideoManager uses this to name a video by its recorded name while
        /// Path points at the local copy.
        /// </summary>
        public Video(string localpath, string title, string filename, string extension, MediaCategoryType category)
        {
            Record = new VideoRecord();
            Record.path = localpath;
            Record.title = title;
            Record.filename = filename;
            Record.extension = extension;
            Record.category = category;
            attrs = MediaAttributes.Readable;

        }

        public Video(IPhotoInfo cameraVideo)
        {
            Record.id = cameraVideo.Id;
            Record.addedTime = cameraVideo.CreateTime;
            Record.extension = System.IO.Path.GetExtension(cameraVideo.Path).TrimStart('.');
            Record.filename = System.IO.Path.GetFileName(cameraVideo.Path);
            Record.storeMedium = StoreMedium.DeviceStore;
            Record.fileSize = cameraVideo.Size;
            Record.title = cameraVideo.Title;
            Record.category = MediaCategoryType.Camera;
            // Only the Video and Photo types are mapped; any other type leaves type at the
            // record's initial Unknown.
            switch (cameraVideo.Type)
            {
                case Syromex.IOSDatabase.Photos.PhotoType.Video:
                    Record.type = MediaType.Video;
                    break;
                case Syromex.IOSDatabase.Photos.PhotoType.Photo:
                    Record.type = MediaType.Picture;
                    break;
            }
            // An empty or null source path leaves Record.path unchanged instead of overwriting it.
            if (!string.IsNullOrEmpty(cameraVideo.Path))
            {
                Record.path = cameraVideo.Path;
            }
        }
        
        #region IVideo 成员

        /// <summary>
        /// Replaces the record id that both Id and the explicit IObjectIdKeyDataItem.Id return.
        /// </summary>
        public void Assign(long id)
        {
            Record.id = id;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }


        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            return null;
        }


        #endregion

        #region IVisualMedia 成员

        public IAsyncTask GetThumbnail(Stream stream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IFileMedia 成员

        /// <summary>
        /// Builds the copy task over Path, then runs its Execute on another thread through the
        /// delegate's BeginInvoke, so the task is returned at once. Completion reaches the caller
        /// through the completed handler given to the task; the AsyncCallback passed here does
        /// nothing.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            var task = new ReadStreamFileAsyncTask(this.Path, destStream, completed, null, userState);
            var callback = new VoidReturnHandler(() =>
            {
                task.Execute();
            });
            callback.BeginInvoke(new AsyncCallback((ia) =>
            {
            }), completed);
            return task;
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            // Opens the file at Path read-only whatever access and options are passed;
            // FileMode.Open requires the file to exist already.
            return File.Open(Path, FileMode.Open, FileAccess.Read);
        }


        #endregion

        #region IVideo 成员

        public System.Drawing.Size Resolution
        {
            get { throw new NotImplementedException(); }
        }

        public double Duration
        {
            get { return Record.duration; }
        }

        public string MimeType
        {
            get { return Record.mimeType; }
        }

        #endregion

        #region IMediaMetaInfo 成员

        public string Artist
        {
            get { return Record.artist; }
            set { Record.artist = value; }
        }

        public string Album
        {
            get { return Record.album; }
            set { Record.album = value; }
        }

        public string Genre
        {
            get { return Record.genre; }
            set { Record.genre = value; }
        }

        public int Year
        {
            get { return Record.year; }
            set { Record.year = value; }
        }

        #endregion

        #region IMediaFlagsInfo 成员

        public string Title
        {
            get
            {
                return Record.title;
            }
            set
            {
                Record.title = value;
            }
        }

        #endregion

        #region IBaseMedia 成员

        public string FileName
        {
            get
            {
                return Record.filename;
            }
        }

        public string Path
        {
            get
            {
                return Record.path;
            }
            set
            {
                Record.path = value;
            }
        }

        public string Extension
        {
            get
            {
                return Record.extension;
            }
        }

        public long Size
        {
            get
            {
                return Record.fileSize;
            }
            set
            {
                Record.fileSize = value;
            }
        }

        public DateTime AddedTime
        {
            get
            {
                return Record.addedTime;
            }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }

        public StoreMedium StoreMedium
        {
            get
            {
                return Record.storeMedium;
            }
        }

        public MediaType MediaType
        {
            get
            {
                return Record.type;
            }
        }

        public MediaAttributes Attributes
        {
            get
            {
                return this.attrs;
            }
        }

        public MediaCategoryType Category
        {
            get
            {
                return Record.category;
            }
        }

        public long Id
        {
            get
            {
                return Record.id;
            }
        }
        /// <summary>
        /// Explicit interface form of Id; returns the same long, boxed as object.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }
        #endregion
        #region var

        /// <summary>
        /// Plain field bag behind every Video property. The initializers give mimeType an empty
        /// string and storeMedium, type and category their Unknown values until a constructor or
        /// setter changes them.
        /// </summary>
        internal class VideoRecord : DataRecord
        {
            public long id;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public double duration;
            public long fileSize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public string album;
            public string artist;
            public string genre;
            public int year;
            public string mimeType = string.Empty;
            public StoreMedium storeMedium = StoreMedium.Unknown;
            /// <summary>
            /// Starts as a 0 by 0 size.
            /// </summary>
            public System.Drawing.Size Resolution = new System.Drawing.Size();
            public MediaType type = MediaType.Unknown;
            public MediaCategoryType category = MediaCategoryType.Unknown;
            private track media = null;

            public VideoRecord()
            {

            }
            /// <summary>
            /// Copies the iTunes track's fields and derives filename and extension from its path,
            /// as the path-based Video constructor does. It also keeps the track itself in media.
            /// </summary>
            public VideoRecord(track media)
            {
                this.id = ((track)media).Id;
                this.title = media.Name;
                this.path = media.Path;
                this.filename = System.IO.Path.GetFileName(path);
                this.extension = System.IO.Path.GetExtension(path).TrimStart('.');
                // TotalTime is divided by 1000 to give duration.
                this.duration = media.TotalTime / 1000;
                this.fileSize = media.Size;
                this.addedTime = media.DateAdded;
                this.modifiedTime = media.DateModified;
                this.album = media.Album;
                this.artist = media.Artist;
                this.genre = media.Genre;
                this.year = media.Year;
                this.media = (track)media;
            }
        }

        #endregion
    }
}
