/*
 * Video wraps a VideoRecord that holds the metadata of one video file found on the device. The
 * path constructor fills the record from the path string and from the file system, and nearly
 * every property reads or writes a record field directly, so the record is the single store of
 * state. Read returns a ReadFileAsyncTask over Path, and Open opens that same file read-only.
 * MusicManager is reached through Parent, so Parent must be set through its internal setter before
 * MusicManager is used.
 */
using System;
using System.Drawing;
using ZALRELIN.Conversion;


namespace ZALRELIN.Device.BlackBerry10
{
    using IO = System.IO;

    internal class Video : DataItem<Video.VideoRecord>, IVideo
    {
        #region VideoRecord Class
        /// <summary>
        /// Holds every stored value of one video as public fields; Video keeps no copies, so a
        /// change made through a Video setter lands here.
        /// </summary>
        internal class VideoRecord : DataRecord
        {
            #region Constructor and Fields
            public long id;
            public string title;
            public string filename;
            public string extension;
            public string path;

            public double duration;
            public long fileSize;
            public DateTime addedTime, modifiedTime;

            public string album;
            public string artist;
            public string genre;

            public int year;

            /// <summary>
            /// Defaults are set here because the path constructor fills only the file fields; type
            /// and category stay at their Video values.
            /// </summary>
            public Size Resolution = new Size();
            /// <summary>
            /// Starts empty rather than null, and the path constructor never changes it, so
            /// MimeType returns an empty string for videos built from a path.
            /// </summary>
            public string mimeType = String.Empty;
            public StoreMedium storeMedium = StoreMedium.Phone;
            public MediaType type = MediaType.Video;
            public MediaCategoryType category = MediaCategoryType.Video;

            public VideoRecord()
            {
            }

            /// <summary>
            /// The file must exist, because FileInfo.Length throws FileNotFoundException for a
            /// missing path. For "dir/clip.mp4" the title is "clip", the filename is "clip.mp4" and
            /// the extension is "mp4". Duration, album, artist, genre and year keep their defaults
            /// of 0 or null.
            /// </summary>
            public VideoRecord(string path, long id)
            {
                this.id = id;
                this.title = IO.Path.GetFileNameWithoutExtension(path);
                this.path = path;
                this.filename = IO.Path.GetFileName(path);
                // GetExtension returns the extension with its dot, or an empty string when there
                // is none; TrimStart then removes every leading dot, so ".mp4" becomes "mp4" and a
                // path with no extension gives "".
                this.extension = IO.Path.GetExtension(path).TrimStart(new char[] { '.' });
                IO.FileInfo fileInfo = new IO.FileInfo(path);
                this.fileSize = fileInfo.Length;
                // Both times come from the file system once, at construction, in local time; later
                // changes to the file are not picked up.
                this.addedTime = fileInfo.CreationTime;
                this.modifiedTime = fileInfo.LastWriteTime;
            }
            #endregion
        }
        #endregion

        #region Constructor and Field
        private VideoFolder folder;
        private MediaAttributes attrs;
        
        /// <summary>
        /// The int id is widened into the record's long id. VideoManager.OnLoad passes 1-based ids
        /// here that restart at 1 on each load.
        /// </summary>
        public Video(VideoFolder folder, int id, string path)
		{
			this.folder = folder;
            this.Record = new VideoRecord(path, id);
		}
        #endregion

        #region IVideo Members

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Write(System.IO.Stream stream, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(System.IO.Stream stream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(System.IO.Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Copies the file at Path into destStream when the task is waited on, then calls completed.
        /// </summary>
        public IAsyncTask Read(System.IO.Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return new ReadFileAsyncTask(destStream, this.Path, completed, userState);
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IO.Stream Open(FileStreamAccess access, IO.FileOptions options)
        {
            // Whatever access and options are passed, the file is opened read-only with
            // FileMode.Open, so a missing file throws instead of being created.
            return IO.File.Open(this.Path, IO.FileMode.Open, IO.FileAccess.Read);
        }

        #endregion

        public Size Resolution
        {
            get { throw new NotImplementedException(); }
        }

        public double Duration
        {
            get { return this.Record.duration; }
        }

        public string MimeType
        {
            get { return this.Record.mimeType; }
        }

        public string Artist
        {
            get { return this.Record.artist; }
            set { this.Record.artist = value; }
        }

        public string Album
        {
            get { return this.Record.album; }
            set { this.Record.album = value; }
        }

        public string Genre
        {
            get { return this.Record.genre; }
            set { this.Record.genre = value; }
        }

        public int Year
        {
            get { return this.Record.year; }
            set { this.Record.year = value; }
        }

        #region IMedia Members

        public string Title
        {
            get { return this.Record.title; }
            set { this.Record.title = value; }
        }

        public string FileName
        {
            get { return this.Record.filename; }
        }

        public string Path
        {
            get { return this.Record.path; }
            set { this.Record.path = value; }
        }

        public string Extension
        {
            get { return this.Record.extension; }
        }

        /// <summary>
        /// This is the byte length read from FileInfo when the record was built, not a fresh size
        /// from disk.
        /// </summary>
        public long Size
        {
            get { return this.Record.fileSize; }
        }

        public DateTime AddedTime
        {
            get { return this.Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return this.Record.modifiedTime; }
        }

        public StoreMedium StoreMedium
        {
            get { return this.Record.storeMedium; }
        }

        public MediaType MediaType
        {
            get { return this.Record.type; }
        }

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        public MediaCategoryType Category
        {
            get { return Record.category; }
        }

        #endregion

        #region IObjectIdKeyDataItem Members

        public long Id
        {
            get { return this.Record.id; }
        }

        /// <summary>
        /// Explicit interface form of Id: returns the same record id as the long property, boxed as
        /// object.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

        #endregion

        /// <summary>
        /// Dereferences parent, so it throws NullReferenceException until Parent has been assigned.
        /// </summary>
        public MusicManager MusicManager
        {
            get { return this.parent.MusicManager; }
        }

        #region MusicList Parent

        private MusicList parent;
        public MusicList Parent
        {
            get { return this.parent; }
            internal set { parent = value; }
        }
        #endregion
    }
}
