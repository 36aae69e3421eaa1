/*
 * Wraps typed records in device-side item classes that a caller saves, reads and writes.
 * DeviceObject saves through an asynchronous task. When the task completes, changes are accepted
 * only on success, and the outcome is then forwarded to the caller with this item attached.
 * FileMedia fills the record from a file path or from another media object, and sends all file
 * reads and writes through a FileManager that each subclass supplies. Media and PlayableMedia add
 * category and playback fields on top. Each Assign override calls its base first, so general file
 * fields are copied before the more specific ones.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Adds an asynchronous save to DataItem&lt;T&gt;. Subclasses override OnSaveWork to do the
    /// persistence work on the task.
    /// </summary>
    internal abstract class DeviceObject<T> : DataItem<T> where T : class, ICloneable, new()
    {
        public DeviceObject()
        {
        }

        /// <summary>
        /// Runs on the task's own start, not the archive channel. Changes are accepted only on
        /// success, and the caller's handler is invoked after that.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // This wrapper runs when the task completes. AcceptChanges is called only for
            // SyncResult.Succeeded, so any other result leaves the pending changes on the item.
            // The caller's handler then receives this item with the task's result, error code and
            // error text, and with the action set to Unknown.
            SyncCompletedHandler innerSaveCompleted = delegate(object sender, SyncCompletedEventArgs e)
            {
                if (e.Result == SyncResult.Succeeded)
                {
                    AcceptChanges();
                }
                if (completed != null)
                {
                    completed(sender, new SyncItemCompletedEventArgs(e.UserState, this, e.Result, e.ErrorCode, e.ErrorText, SyncItemAction.Unknown));
                }
            };
            // The started task is returned at once, and the outcome reaches the caller only
            // through the completion wrapper above.
            AsyncTask task = new AsyncTask(OnSaveWork, null, innerSaveCompleted, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// The base implementation persists nothing; it only accepts a pending deletion and reports
        /// success.
        /// </summary>
        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            DataItemState state = ItemState;
            // States other than Deleted are not accepted here. They are accepted by Save's
            // completion wrapper only if the task reports success.
            if (state == DataItemState.Deleted)
            {
                AcceptChanges();
            }
            return true;
        }
    }

    /// <summary>
    /// Requires a FileMediaRecord, so Path, Size, Thumbnail and the timestamps are available on
    /// Record. The subclass's FileManager performs all file I/O.
    /// </summary>
    internal abstract class FileMedia<T> : DeviceObject<T>, IMobileAssignable where T : FileMediaRecord, new()
    {
        public FileMedia() :
            base()
        {
            // The path constructor chains here first, so its values are written on top of these
            // defaults.
            Record.Attributes = MediaAttributes.Writeable | MediaAttributes.ReadOnly | MediaAttributes.Visible;
            Record.StoreMedium = StoreMedium.Device;
        }

        /// <summary>
        /// For "Music/song.mp3" this gives Title "song", FileName "song.mp3", Extension "mp3" with
        /// the dot removed, and Path unchanged.
        /// </summary>
        public FileMedia(string fullName) : this()
        {
            // A null or empty name leaves Title, FileName, Extension and Path at their record
            // defaults, but the timestamps below are still set.
            if (!String.IsNullOrEmpty(fullName))
            {
                Record.Title = System.IO.Path.GetFileNameWithoutExtension(fullName);
                Record.FileName = System.IO.Path.GetFileName(fullName);
                Record.Extension = System.IO.Path.GetExtension(fullName).TrimStart(new char[] { '.' });
                Record.Path = fullName;
            }
            // Times are stored in UTC and converted to local time by the AddedTime and
            // ModifiedTime accessors.
            Record.AddedTime = Util.LocalToUtc(DateTime.Now);
            // Copies the same instant, so a new item reports identical added and modified times.
            Record.ModifiedTime = Record.AddedTime;
        }

        #region IFileMedia Members

        /// <summary>
        /// Copies size, media type and extension from any IFileMedia source. Title, FileName and
        /// Path are not copied, so the item keeps its own location. A source that does not
        /// implement IFileMedia is ignored without error.
        /// </summary>
        public virtual void Assign(object source)
        {
            IFileMedia info = source as IFileMedia;
            if (info != null)
            {
                Record.Size = info.Size;
                Record.MediaType = info.MediaType;
                Record.Extension = info.Extension;
                // DateTime.MinValue means unset in the source, so the existing timestamps are
                // kept.
                if (info.AddedTime != DateTime.MinValue)
                {
                    Record.AddedTime = Util.LocalToUtc(info.AddedTime);
                }
                if (info.ModifiedTime != DateTime.MinValue)
                {
                    Record.ModifiedTime = Util.LocalToUtc(info.ModifiedTime);
                }
            }
        }

        public abstract FileManager FileManager { get; }

        #endregion

        #region IFileItem Members

        /// <summary>
        /// Every file operation below passes the item's own Path to the subclass's FileManager, so
        /// the path set by the constructor decides which file is touched.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return FileManager.Open(Path, mode, options);
        }
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return FileManager.ReadFile(Path, destStream, completed, userState);
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return FileManager.ReadFile(Path, destPath, completed, userState);
        }

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            // Size is recorded from the stream length before the write starts, so it reflects the
            // requested size even if the copy is cancelled.
            Record.Size = stream.Length;
            return FileManager.WriteFile(Path, stream, completed, userState);
        }

        public IAsyncTask Write(string sourcePath, SyncCompletedHandler completed, object userState)
        {
            return FileManager.WriteFile(Path, sourcePath, completed, userState);
        }

        #endregion

        #region IThumbnailProvider Members

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            byte[] thumbnail = Record.Thumbnail;
            // A null thumbnail and a zero-length thumbnail are both treated as absent, and in that
            // case destStream is left untouched.
            bool succeeded = thumbnail != null && thumbnail.Length > 0;
            if (succeeded)
            {
                destStream.Write(thumbnail, 0, thumbnail.Length);
            }
            // Completes synchronously; succeeded is false when no thumbnail is stored.
            return new DummyAsyncTask(succeeded, completed, userState);
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            // Takes the bytes from the current position to the end. A single Read that returns
            // fewer bytes marks the call as failed, although the partly filled buffer stays on the
            // record.
            int length = (int)(sourceStream.Length - sourceStream.Position);
            // For a stream of length 100 positioned at 40, 60 bytes are read. A stream already at
            // its end gives a length of 0, which fails without replacing the existing thumbnail.
            bool succeeded = length > 0;
            if (succeeded)
            {
                Record.Thumbnail = new byte[length];
                int n = sourceStream.Read(Record.Thumbnail, 0, length);
                succeeded = n == length;
            }

            return new DummyAsyncTask(succeeded, completed, userState);
        }
        #endregion

        #region IMediaItem Members

        public MediaType MediaType
        {
            get { return Record.MediaType; }
            set { Record.MediaType = value; }
        }

        public string Title
        {
            get { return Record.Title; }
            set { Record.Title = value; }
        }

        /// <summary>
        /// FileName, Path and Extension have no setters. They are set by the path constructor, and
        /// Extension is also set by Assign.
        /// </summary>
        public string FileName
        {
            get { return Record.FileName; }
        }

        public string Path
        {
            get { return Record.Path; }
        }

        public string Extension
        {
            get { return Record.Extension; }
        }

        public string MimeType
        {
            get { return Record.MimeType; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.StoreMedium; }
            set { Record.StoreMedium = value; }
        }
        public MediaAttributes Attributes
        {
            get { return Record.Attributes; }
        }

        public DateTime AddedTime
        {
            get { return Util.UtcToLocal(Record.AddedTime); }
            set { Record.AddedTime = Util.LocalToUtc(value); }
        }
        public DateTime ModifiedTime
        {
            get { return Util.UtcToLocal(Record.ModifiedTime); }
            set { Record.ModifiedTime = Util.LocalToUtc(value); }
        }

        /// <summary>
        /// Updated by Assign and by Write(Stream), but not by Write(string).
        /// </summary>
        public long Size
        {
            get { return Record.Size; }
        }
        #endregion
    }

    internal abstract class Media<T> : FileMedia<T> where T : MediaRecord, new()
    {
        public Media()
        {
        }

        /// <summary>
        /// Leaves Category at the record default. PlayableMedia's constructor sets it afterwards.
        /// </summary>
        public Media(string fullName)
            : base(fullName)
        {
        }


        /// <summary>
        /// Runs the FileMedia copy first, then copies Category only when the source also implements
        /// IMedia.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            IMedia info = source as IMedia;
            if (info != null)
            {
                this.Record.Category = info.Category;
            }
        }

        #region IMedia Members
        public MediaCategoryType Category
        {
            get { return Record.Category; }
        }
        #endregion
    }

    internal abstract class PlayableMedia<T> : Media<T> where T : PlayableMediaRecord, new()
    {
        public PlayableMedia()
        {
        }

        public PlayableMedia(string fullName, MediaCategoryType category)
            : base(fullName)
        {
            // Category is set after the base constructor so it overrides any default set there.
            Record.Category = category;
        }

        /// <summary>
        /// Copies playback metadata only when the source implements IPlayableMedia. Id is not
        /// copied, so the item keeps its own identifier.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            IPlayableMedia info = source as IPlayableMedia;
            if (info != null)
            {
                Record.Duration = info.Duration;
                Record.Artist = info.Artist;
                Record.Album = info.Album;
                Record.Genre = info.Genre;
                Record.Year = info.Year;
            }
        }

        #region IPlayableMedia Members

        public object Id
        {
            get
            {
                return Record.Id;
            }
            set
            {
                // Only a boxed long is accepted; any other type, even an int, throws
                // InvalidCastException on unboxing.
                Record.Id = (long)value;
            }
        }

        public double Duration
        {
            get { return Record.Duration; }
            set { Record.Duration = value; }
        }

        public String Artist
        {
            get { return Record.Artist; }
            set { Record.Artist = value; }
        }

        public String Album
        {
            get { return Record.Album; }
            set { Record.Album = value; }
        }

        public String Genre
        {
            get { return Record.Genre; }
            set { Record.Genre = value; }
        }

        public int Year
        {
            get { return Record.Year; }
            set { Record.Year = value; }
        }
        #endregion
    }
}
