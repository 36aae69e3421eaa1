/*
 * A music track on the backup device. It is built either from an AudioRecord read from the saved
 * list or as a new entry for a file path with a caller-supplied id. Both constructors work out the
 * storage medium from the device's storage info and the track's path. File access goes through the
 * owning manager's device FileManager. The explicit interface members forward to members inherited
 * from PlayableMedia<AudioRecord>, so the track can be used as IAudio, IMobileItemSync and
 * IObjectIdKeyDataItem.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;
using System.IO;

namespace ZALRELIN.Device.Backup
{
    class Music : PlayableMedia<AudioRecord>, IAudio
    {
        /// <summary>
        /// Used when loading: the record supplies the stored fields, and StoreMedium is derived
        /// afterwards from this.Path.
        /// </summary>
        public Music(MusicManager owner, AudioRecord record)
        {
            this.owner = owner;
            this.Record = record;
            this.StoreMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);

        }
        /// <summary>
        /// Used for a newly added file. The base constructor takes the full path and category, and
        /// the caller supplies the id, which MusicList computes as one above the highest id it has
        /// seen.
        /// </summary>
        public Music(MusicManager owner,  long id, string fullName, MediaCategoryType category)
            : base(fullName, category)
        {
            this.owner = owner;
            this.Id = id;
            this.MediaType = MediaType.Audio;
            this.StoreMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }
        private MusicManager owner;
        /// <summary>
        /// Resolved on every read through owner, so it follows whatever FileManager the device
        /// holds at that time.
        /// </summary>
        public override FileManager FileManager
        {
            get
            {
                return owner.Device.FileManager;
            }
        }

        #region IAudio 成员

        /// <summary>
        /// The interface members below expose the inherited members under the interfaces' names
        /// without adding behaviour.
        /// </summary>
        double IPlayableMedia.Duration
        {
            get { return this.Duration; }
        }

        MediaCategoryType IMedia.Category
        {
            get { return this.Category; }
        }

        string IFileMedia.FileName
        {
            get { return this.FileName; }
        }

        string IFileMedia.Path
        {
            get { return this.Path; }
        }

        string IFileMedia.Extension
        {
            get { return this.Extension; }
        }

        string IFileMedia.MimeType
        {
            get { return this.MimeType; }
        }

        StoreMedium IFileMedia.StoreMedium
        {
            get { return this.StoreMedium; }
        }

        MediaAttributes IFileMedia.Attributes
        {
            get { return this.Attributes; }
        }

        Stream IFileMedia.Open(FileStreamAccess mode, FileOptions options)
        {
            return this.Open(mode, options);
        }

        IAsyncTask IFileMedia.Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return this.Read(destStream, completed, userState);
        }

        IAsyncTask IFileMedia.Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return this.Read(destPath,completed,userState);
        }

        IAsyncTask IFileMedia.Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            return this.Write(stream,completed,userState);
        }

        IAsyncTask IFileMedia.GetThumbnail(System.IO.Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            return this.GetThumbnail(destStream,resolution,completed,userState);
        }

        IAsyncTask IFileMedia.SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            return this.SetThumbnail(sourceStream,completed,userState);
        }

        /// <summary>
        /// Title is writable through the interface; the setter writes straight to the inherited
        /// Title.
        /// </summary>
        string IBaseMedia.Title
        {
            get
            {
                return this.Title;
            }
            set
            {
                this.Title = value; 
            }
        }

        MediaType IBaseMedia.MediaType
        {
            get { return this.MediaType; }
        }

        long IBaseMedia.Size
        {
            get { return this.Size; }
        }

        DateTime IBaseMedia.AddedTime
        {
            get { return this.AddedTime; }
        }

        DateTime IBaseMedia.ModifiedTime
        {
            get { return this.ModifiedTime; }
        }

        #endregion

        #region IMobileItemSync 成员

        /// <summary>
        /// The per-item save hands the callback and userState to the inherited Save.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
        {
            return this.Save(callback, userState);
        }

        #endregion

        #region IBaseMetaInfo 成员

        /// <summary>
        /// Artist, Album, Genre and Year are read and written through the inherited properties.
        /// </summary>
        string IBaseMetaInfo.Artist
        {
            get
            {
                return this.Artist;
            }
            set
            {
                this.Artist = value; 
            }
        }

        string IBaseMetaInfo.Album
        {
            get
            {
                return this.Album;
            }
            set
            {
                this.Album = value; 
            }
        }

        string IBaseMetaInfo.Genre
        {
            get
            {
                return this.Genre;
            }
            set
            {
                this.Genre = value;
            }
        }

        int IBaseMetaInfo.Year
        {
            get
            {
                return this.Year;
            }
            set
            {
                this.Year = value;
            }
        }

        #endregion

        #region IObjectIdKeyDataItem 成员

        /// <summary>
        /// The id is returned as an object, which ObjectKeyDataItemList.Find compares with
        /// object.Equals.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return this.Id; }
        }

        #endregion

    }
    
}
