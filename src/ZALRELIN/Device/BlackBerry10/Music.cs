/*
 * Wraps one audio file on the host-visible file system as a Music data item whose values live in a
 * nested MusicRecord. The record constructor derives title, file name and extension from the path
 * string and reads size and timestamps from the file itself, so the file must exist when a Music
 * is built. The audio, file-media and id properties read from or write to that record, and Read
 * hands the path to a file-copy task. Parent links the item back to the MusicList that holds it,
 * and MusicManager is reached through that list.
 */
using System;
using System.IO;
using System.Drawing;

using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Description of Music.
    /// </summary>
    internal class Music : DataItem<Music.MusicRecord>, IAudio
    {
        MediaAttributes attrs;
        MusicList parent;

        /// <summary>
        /// Unless changed, each record is stored internally with type Audio and category Music.
        /// </summary>
        public class MusicRecord : DataRecord
        {
            /// <summary>
            /// A long here; Music's constructor widens the int index it receives from MusicManager.
            /// </summary>
            public long id;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public double duration;
            public long fileSize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public string mimeType = string.Empty;
            public StoreMedium storeMedium = StoreMedium.Internal;
            public MediaType type = MediaType.Audio;
            public MediaCategoryType category = MediaCategoryType.Music;
            /// <summary>
            /// album, artist and genre stay null and year stays 0 until the IAudio setters write
            /// them.
            /// </summary>
            public string album;
            public string artist;
            public string genre;
            public int year;

            public MusicRecord()
            {
            }

            /// <summary>
            /// Example: "/music/Song.Live.mp3" gives title "Song.Live", filename "Song.Live.mp3"
            /// and extension "mp3", because only the last dot starts the extension and TrimStart
            /// drops that dot. A path with no extension gives an empty extension.
            /// </summary>
            public MusicRecord(string path, long id)
            {
                this.id = id;
                this.title = System.IO.Path.GetFileNameWithoutExtension(path);
                this.path = path;
                this.filename = System.IO.Path.GetFileName(path);
                this.extension = System.IO.Path.GetExtension(path).TrimStart('.');

                // FileInfo.Length throws FileNotFoundException when the file is missing, so
                // construction fails instead of producing a record without a size.
                FileInfo fileInfo = new FileInfo(path);
                this.fileSize = fileInfo.Length;
                this.addedTime = fileInfo.CreationTime;
                this.modifiedTime = fileInfo.LastWriteTime;
            }
        }

        /// <summary>
        /// MusicManager passes the file's position in the device listing as id.
        /// </summary>
        public Music(string path, int id)
        {
            this.Record = new MusicRecord(path, id);
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(Stream stream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Copies the file at Path into destStream when the task is waited on, then calls completed.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return new ReadFileAsyncTask(destStream, this.Path, completed, userState);
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Opens Path with FileMode.Open and read-only access, so the file must already exist. The
        /// caller owns the returned stream and must dispose it.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.Open(this.Path, FileMode.Open, FileAccess.Read);
        }
		#region IPlayableMedia 成员

		/// <summary>
		/// Comes straight from the record, so it is 0 for items built from a path alone, and
		/// MimeType is an empty string.
		/// </summary>
		public double Duration
        {
            get { return this.Record.duration; }
		}

		public string MimeType
        {
            get { return this.Record.mimeType; }
		}

		#endregion

        #region IAudio 成员

        public string Artist
        {
            get
            {
                return this.Record.artist;
            }
            set
            {
                this.Record.artist = value;
            }
        }

        public string Album
        {
            get
            {
                return this.Record.album;
            }
            set
            {
                this.Record.album = value;
            }
        }

        public string Genre
        {
            get
            {
                return this.Record.genre;
            }
            set
            {
                this.Record.genre = value;
            }
        }

        public int Year
        {
            get
            {
                return this.Record.year;
            }
            set
            {
                this.Record.year = value;
            }
        }

        #endregion

        #region IFileMedia 成员

        /// <summary>
        /// The setter changes only the in-memory record; nothing is written back to the file.
        /// </summary>
        public string Title
        {
            get
            {
                return this.Record.title;
            }
            set
            {
                this.Record.title = value;
            }
        }

        public string FileName
        {
            get
            {
                return this.Record.filename;
            }
        }

        public string Path
        {
            get
            {
                return this.Record.path;
            }
        }

        public string Extension
        {
            get
            {
                return this.Record.extension;
            }
        }

        public long Size
        {
            get
            {
                return this.Record.fileSize;
            }
        }

        public DateTime AddedTime
        {
            get
            {
                return this.Record.addedTime;
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return this.Record.modifiedTime;
            }
        }

        public StoreMedium StoreMedium
        {
            get
            {
                return this.Record.storeMedium;
            }
        }

        public MediaType MediaType
        {
            get
            {
                return this.Record.type; 
            }
        }

        #endregion

        #region IMobileFileInfo 成员

        public MediaAttributes Attributes
        {
            get
            {
                return this.attrs;
            }
        }

        #endregion

        #region IMediaCategory 成员

        public MediaCategoryType Category
        {
            get
            {
                return this.Record.category;
            }
        }

        #endregion

        #region IObjectIdKeyDataItem 成员

        /// <summary>
        /// This property and the explicit IObjectIdKeyDataItem.Id return the same record id. The
        /// explicit one boxes it as a long, so Equals against a boxed int is false.
        /// </summary>
        public long Id
        {
            get
            {
                return this.Record.id;
            }
        }

        object IObjectIdKeyDataItem.Id
        {
            get
            {
                return this.Record.id;
            }
        }

        #endregion
        
        /// <summary>
        /// Reached through Parent, so it throws NullReferenceException if the item is not yet
        /// linked to a MusicList.
        /// </summary>
        public MusicManager MusicManager
        {
            get { return parent.MusicManager; }
        }
        
        public MusicList Parent
        {
            get {
                return parent;
            }
            internal set{
                parent = value;
            }
        }
	}
}
