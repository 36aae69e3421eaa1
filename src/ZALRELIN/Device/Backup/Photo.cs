/*
 * Wraps one photo in a backup folder around a PhotoRecord, adding orientation, location and
 * resolution to the file-media members inherited from Media. A photo is built either from a record
 * read from the backup, or by PhotoList.Add from a path plus an id taken from the owner's shared
 * counter. Each explicit interface member forwards to the inherited member of the same name, so
 * the behaviour behind those members lives in Media. File access needs the device FileManager,
 * which is reached through the folder, its owner and the owner's device.
 */
using System;
using System.IO;
using System.Drawing;

namespace ZALRELIN.Device.Backup
{
    using Serialization;
    
    /// <summary>
    /// The photo-specific properties read and write Record fields directly, so Record must be set
    /// before any of them is used.
    /// </summary>
    internal class Photo : Media<PhotoRecord>, IPhoto, IDataItem
    {
        #region Inner Field
        /// <summary>
        /// FileManager walks folder.Owner.Device, so a null folder makes that getter throw.
        /// </summary>
        private PhotoFolder folder = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Used when loading from a backup: the given record is assigned as this photo's Record,
        /// and no path is passed to the base constructor.
        /// </summary>
        public Photo(PhotoFolder folder, PhotoRecord record)
        {
            this.folder = folder;
            this.Record = record;
        }

        /// <summary>
        /// Used for new photos. base(fullName) must leave a Record in place, because Id is written
        /// straight into it. PhotoList.Add supplies the id from the owner's incremented counter.
        /// </summary>
        public Photo(PhotoFolder folder, long id, string fullName, MediaType mediaType, DateTime createTime, DateTime modifiedTime) : base(fullName)
        {
            this.folder = folder;
            this.Record.Id = id;
            this.MediaType = mediaType;
            this.AddedTime = createTime;
            this.ModifiedTime = modifiedTime;
        }
        #endregion

        #region internal override Properties
        public override FileManager FileManager
        {
            get
            {
                // The chain is resolved on every read rather than cached, so it follows whatever
                // device the folder's owner has at that moment.
                return this.folder.Owner.Device.FileManager;
            }
        }
        #endregion

        #region internal overried Methods
        /// <summary>
        /// Copies the base media fields first, then the photo fields only when source is an IPhoto.
        /// For any other source only the base part changes, and Id is not among the fields copied
        /// here.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            IPhoto photo = source as IPhoto;
            if (photo != null)
            {
                this.Record.Orientation = photo.Orientation;
                this.Record.Latitude = photo.Latitude;
                this.Record.Longitude = photo.Longitude;
                this.Record.Resolution = photo.Resolution;
            }
        }
        #endregion

        #region IPhoto Members
        /// <summary>
        /// Has no setter; within this class only Assign changes it.
        /// </summary>
        public PhotoOrientation Orientation
        {
            get
            {
                return this.Record.Orientation;
            }
        }
        /// <summary>
        /// Boxes the long record id as object to match the object-keyed IPhotoList.Find.
        /// </summary>
        public object Id
        {
            get {
                return this.Record.Id;
            }
        }
        public double Latitude
        {
            get
            {
                return this.Record.Latitude;
            }
            set
            {
                this.Record.Latitude = value;
            }
        }
        public double Longitude
        {
            get
            {
                return this.Record.Longitude;
            }
            set
            {
                this.Record.Longitude = value;
            }
        }
        public System.Drawing.Size Resolution
        {
            get
            {
                return this.Record.Resolution;
            }
            set
            {
                this.Record.Resolution = value;
            }
        }
        /// <summary>
        /// From here on the explicit members only forward to the inherited members, so interface
        /// callers see the same values as direct callers.
        /// </summary>
        MediaCategoryType IMedia.Category
        {
            get
            {
                return this.Category;
            }
        }
        string IFileMedia.FileName
        {
            get
            {
                return this.FileName;
            }
        }
        string IFileMedia.Path
        {
            get
            {
                return this.Path;
            }
        }
        string IFileMedia.Extension
        {
            get
            {
                return this.Extension;
            }
        }
        string IFileMedia.MimeType
        {
            get
            {
                return this.MimeType;
            }
        }
        StoreMedium IFileMedia.StoreMedium
        {
            get { return this.StoreMedium; }
        }
        MediaAttributes IFileMedia.Attributes
        {
            get
            {
                return this.Attributes;
            }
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
            return this.Read(destPath, completed, userState);
        }
        IAsyncTask IFileMedia.Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            return this.Write(stream, completed, userState);
        }
        IAsyncTask IFileMedia.GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return this.GetThumbnail( destStream,  resolution,  completed,  userState);
        }
        IAsyncTask IFileMedia.SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            return this.SetThumbnail( sourceStream,  completed,  userState);
        }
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
            get
            {
                return this.Size;
            }
        }
        DateTime IBaseMedia.AddedTime
        {
            get
            {
                return this.AddedTime;
            }
        }
        DateTime IBaseMedia.ModifiedTime
        {
            get
            {
                return this.ModifiedTime;
            }
        }
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
        {
            return this.Save(callback, userState);
        }
        #endregion
        
    }
}
