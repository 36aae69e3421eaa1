/*
 * Models the photo albums and items of an iCloud backup. PhotoFolder keeps album data in a
 * FolderRecoder record and owns a PhotoList of Photo items; CamPhoto extends Photo with empty
 * video and metadata members. Folders come from an IAlbumInfo or an explicit id and title, photos
 * from an IPhotoInfo or an explicit id, name and path. Edits to a folder's photo list mark a
 * persistent folder modified through the list's ItemChanged event; reading uses the path in the
 * photo's record, while writing, saving and thumbnails throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device;
using Syromex.IOSDatabase;
using ZALRELIN.Common;
using System.Drawing;
using Mono.Data.Sqlite;
using Syromex.IOSDatabase.Photos;
using ZALRELIN.Device.iTunesBackupDevice;
//===========================================================================================================
namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// An album; its PhotoManager must be set before PhotoDB is read.
    /// </summary>
    class PhotoFolder : DataItem<PhotoFolder.FolderRecoder>, IPhotoFolder
    {
        /// <summary>
        /// Created in each constructor and subscribed at once, so every list edit reaches
        /// photos_ItemChanged.
        /// </summary>
        private PhotoList photos;
        /// <summary>
        /// Set from outside through PhotoManager; PhotoDB and each child Photo's PhotoManager go
        /// through it.
        /// </summary>
        private PhotoManager photoManager;


        /// <summary>
        /// Chains with id 0; Assign(int) can give the real id later.
        /// </summary>
        internal PhotoFolder(string title, MediaFolderCategory category, MediaAttributes attributes)
            : this(0, title, category, attributes)
        {

        }

        internal PhotoFolder(int id, string title, MediaFolderCategory category, MediaAttributes attributes)
        {
            this.photos = new PhotoList(this);
            ((DataItemListInternal)this.photos).ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);

            // A fresh record with AlbumCategory.None; the New flag is then added on top of the
            // caller's attributes, e.g. Filter becomes Filter plus New.
            this.Record = new FolderRecoder(id, title, category, attributes, AlbumCategory.None);
            this.Record.attributes |= MediaAttributes.New;
        }

        /// <summary>
        /// Unlike the other constructors, no New flag is set: attributes come only from Assign.
        /// </summary>
        internal PhotoFolder(IAlbumInfo albumInfo)
        {
            this.photos = new PhotoList(this);
            ((DataItemListInternal)this.photos).ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);
            this.Assign(albumInfo);
        }

        // photos contents changed.
        void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
        {
            // Only additions, changes and removals count; other actions leave the folder alone.
            switch (e.Action)
            {
                case DataItemAction.Added:
                case DataItemAction.Changed:
                case DataItemAction.Removed:
                    {
                        // Only a Persistent folder is marked modified; a folder in any other state
                        // is left as it is.
                        if (this.ItemState == DataItemState.Persistent)
                        {
                            this.SetModified();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Overwrites id, title, category, attributes and album type, so any New flag set earlier
        /// is dropped.
        /// </summary>
        internal void Assign(IAlbumInfo albumInfo)
        {
            this.Record.id = albumInfo.Id;
            this.Record.title = albumInfo.Title;

            // Any category other than Stream and PhotoShared keeps these defaults: Normal with no
            // attributes.
            MediaFolderCategory cate = MediaFolderCategory.Normal;
            MediaAttributes atts = MediaAttributes.None;
            switch (albumInfo.Category)
            {
                // A stream album becomes a Normal folder flagged Filter.
                case AlbumCategory.Stream:
                    {
                        cate = MediaFolderCategory.Normal;
                        atts |= MediaAttributes.Filter;
                    }
                    break;
                // A shared album becomes a Nas folder flagged Filter.
                case AlbumCategory.PhotoShared:
                    {
                        cate = MediaFolderCategory.Nas;
                        atts |= MediaAttributes.Filter;
                    }
                    break;
            }


            // Replaces the attributes rather than merging them into the old value.
            this.Record.attributes = atts;
            this.Record.category = cate;
            // The source category is kept as AlbumType, so callers can still tell a stream from a
            // shared album.
            this.Record.albumType = albumInfo.Category;
        }

        /// <summary>
        /// Changes only the id, e.g. to number a folder built with id 0.
        /// </summary>
        internal void Assign(int id)
        {
            this.Record.id = id;
        }

        internal void ResetNewAdded()
        {
            // Clears New and keeps every other attribute bit, e.g. Filter plus New becomes Filter.
            this.Record.attributes &= ~MediaAttributes.New;
        }


        public PhotoManager PhotoManager
        {
            get { return this.photoManager; }
            set { this.photoManager = value; }
        }


        public MediaFolderCategory Category
        {
            get { return this.Record.category; }
        }

        public MediaAttributes Attributes
        {
            get { return this.Record.attributes; }
        }

        public AlbumCategory AlbumType
        {
            get { return this.Record.albumType; }
        }

        public PhotoList Items
        {
            get { return this.photos; }
        }

        /// <summary>
        /// The same list, typed as IPhotoList for interface callers.
        /// </summary>
        IPhotoList IPhotoFolder.Items
        {
            get { return this.photos; }
        }

        #region IObjectIdKeyDataItem Members
        /// <summary>
        /// The int id boxed for object-keyed lookups.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }
        #endregion

        #region IPhotoFolder Members
        public int Id
        {
            get { return this.Record.id; }
        }

        public string Title
        {
            get { return this.Record.title; }
            // Writes only when the title differs; the folder is not marked modified either way.
            set
            {
                if (this.Title != value)
                {
                    this.Record.title = value;
                }
            }
        }

        /// <summary>
        /// The id as text, e.g. id 12 gives "12".
        /// </summary>
        public string Path
        {
            get { return this.Id.ToString(); }
        }

        public IPhotoDB PhotoDB
        {
            get
            {
                // With no PhotoManager set, the call on the null manager throws
                // NullReferenceException.
                PhotoManager mgr = (PhotoManager)this.photoManager;
                return mgr.GetPhotoDB(this.Id);
            }
        }
        #endregion

        #region IMobileItemSync Members
        /// <summary>
        /// Accessors drop handlers, so SyncItem never reaches subscribers.
        /// </summary>
        public event SyncItemCompletedHandler SyncItem
        {
            add { }
            remove { }
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// Mutable record of public fields; the parameterless constructor gives an empty record.
        /// </summary>
        public class FolderRecoder : DataRecord
        {
            public int id;
            public string title;
            public MediaFolderCategory category;
            public MediaAttributes attributes;
            public AlbumCategory albumType;

            public FolderRecoder() { }

            public FolderRecoder(int id, string title, MediaFolderCategory category, MediaAttributes attributes, AlbumCategory albumType)
            {
                this.id = id;
                this.title = title;
                this.category = category;
                this.attributes = attributes;
                this.albumType = albumType;
            }
        }
    }


    /// <summary>
    /// Photos of one folder, exposed as IPhotoList; adding by file name throws.
    /// </summary>
    class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList
    {
        PhotoFolder folder;

        public PhotoList(PhotoFolder folder)
        {
            this.folder = folder;
        }

        #region IPhotoList Members
        /// <summary>
        /// Linear scan unboxing id on each comparison: on an empty list it returns null without
        /// casting, otherwise id must be a boxed int, or the cast throws.
        /// </summary>
        public IPhoto Find(object id)
        {
            foreach (Photo item in this)
            {
                if (item.Id == (int)id)
                {
                    return item;
                }
            }

            return null;
        }

        public IPhoto Add(string destFileName)
        {
            throw new NotImplementedException();
        }

        public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// These explicit members forward to the base list, which raises the ItemChanged event the
        /// folder listens to.
        /// </summary>
        void IPhotoList.Clear()
        {
            base.Clear();
        }

        bool IPhotoList.Remove(IPhoto value)
        {
            return base.Remove(value);
        }

        void IPhotoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary>
        /// Read-only indexer for interface callers.
        /// </summary>
        IPhoto IPhotoList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }

    /// <summary>
    /// Represents a photo file on device.
    /// </summary>
    class Photo : DataItem<Photo.PhotoRecord>, IPhoto
    {
        /// <summary>
        /// Until a constructor or Assign changes them, storeMedium is Mobile and type is Photo.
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
            public StoreMedium storeMedium = StoreMedium.Mobile;
            public MediaType type = MediaType.Photo;

            public PhotoRecord() { }
        }

        /// <summary>
        /// Null until Parent is set; FolderId, PhotoManager and PhotoDB depend on it.
        /// </summary>
        PhotoFolder folder;
        /// <summary>
        /// Attributes live outside the record; only the first constructor sets New.
        /// </summary>
        MediaAttributes attrs;

        /// <summary>
        /// File name and extension come from fname while path stores localpath, e.g. fname
        /// "IMG_0001.JPG" gives extension "JPG" with the dot trimmed; fname must not be null, as
        /// GetExtension then returns null and TrimStart throws.
        /// </summary>
        public Photo(int photoid, string photoname, string fname, string localpath, DateTime createTime, MediaType mediaType)
        {
            this.attrs = MediaAttributes.New;
            this.Record = new PhotoRecord()
            {
                id = photoid,
                name = photoname,
                filename = System.IO.Path.GetFileName(fname),
                extension = System.IO.Path.GetExtension(fname).TrimStart(new char[] { '.' }),
                path = localpath,
                addedTime = createTime,
                type = mediaType
            };
        }

        /// <summary>
        /// One path serves as both the stored path and the source of file name and extension; no
        /// New flag is set.
        /// </summary>
        public Photo(int photoid, string name, string path, DateTime createTime, MediaType mediaType)
        {
            this.Record = new PhotoRecord()
            {
                id = photoid,
                name = name,
                filename = System.IO.Path.GetFileName(path),
                extension = System.IO.Path.GetExtension(path).TrimStart(new char[] { '.' }),
                path = path,
                addedTime = createTime,
                type = mediaType
            };
        }

        public Photo(IPhotoInfo photoInfo)
        {
            this.Assign(photoInfo);
        }

        internal void Assign(IPhotoInfo photoInfo)
        {
            // Fills the record in place and marks the photo as stored in a file.
            this.Record.id = photoInfo.Id;
            this.Record.addedTime = photoInfo.CreateTime;
            this.Record.extension = System.IO.Path.GetExtension(photoInfo.Path).TrimStart(new char[] { '.' });
            this.Record.name = photoInfo.Title;
            this.Record.filename = System.IO.Path.GetFileName(photoInfo.Path);
            this.Record.storeMedium = StoreMedium.File;

            // Types other than Video and Photo leave the type unchanged, Photo by default.
            switch (photoInfo.Type)
            {
                case Syromex.IOSDatabase.Photos.PhotoType.Video:
                    this.Record.type = MediaType.Video;
                    break;
                case Syromex.IOSDatabase.Photos.PhotoType.Photo:
                    this.Record.type = MediaType.Photo;
                    break;
            }

            // An empty path keeps the earlier stored path, though file name and extension were
            // already taken from the empty one; a null path throws earlier, at the extension line.
            if (!string.IsNullOrEmpty(photoInfo.Path))
            {
                this.Record.path = photoInfo.Path;
            }
            // The raw backup type is kept next to the mapped MediaType.
            this.Record.photoType = photoInfo.Type;
            this.Record.filesize = photoInfo.Size;
        }

        internal void Assign(int id)
        {
            this.Record.id = id;
        }

        #region IFileMedia Members
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            // make the task as background.
            ReadStreamFileAsyncTask task = new ReadStreamFileAsyncTask(this.Path, destStream, completed, null, userState);
            // Execute runs on a thread-pool thread through the delegate's BeginInvoke, so Read
            // returns at once; completion reaches the caller through the handler given to the
            // task.
            IAsyncResult result = (((VoidReturnHandler)task.Execute).BeginInvoke((ia) => { }, completed));

            return task;
        }

        /// <summary>
        /// Returns null rather than a task, so callers must check before waiting.
        /// </summary>
        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            // not support.
            return null;
        }

        /// <summary>
        /// access and options are ignored: the file at the stored path is opened read-only, throws
        /// if it is missing, and the caller must dispose the stream.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.Open(this.Path, FileMode.Open, FileAccess.Read);
        }
        #endregion

        /// <summary>
        /// Reset the new added status.
        /// </summary>
        internal void ResetNewAdded()
        {
            // Clears New and keeps any other attribute bit.
            this.attrs &= ~MediaAttributes.New;
        }

        /// <summary>
        /// Gets the folder instance that this photo belongs to.
        /// </summary>
        public PhotoFolder Parent
        {
            get { return this.folder; }
            // Only assembly code attaches a photo to its folder.
            internal set { this.folder = value; }
        }
        public PhotoManager PhotoManager
        {
            get
            {
                // A photo with no folder has no manager.
                return (folder == null) ? null : folder.PhotoManager;
            }
        }

        #region IObjectIdKeyDataItem Members
        object IObjectIdKeyDataItem.Id
        {
            get { return this.Id; }
        }
        #endregion

        #region IPhoto Members
        public int Id
        {
            get { return this.Record.id; }
        }

        public string Title
        {
            get { return this.Record.name; }
            set { this.Record.name = value; }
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
            get { return this.Record.path; }
            set { this.Record.path = value; }
        }

        public long Size
        {
            get { return this.Record.filesize; }
            set { this.Record.filesize = value; }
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
            // Throws NullReferenceException when Parent is not set.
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
            // Video maps to Video; every other media type counts as a photo.
            get { return (this.MediaType == MediaType.Video) ? MediaCategoryType.Video : MediaCategoryType.Photo; } //photo or video
        }

        public IPhotoDB PhotoDB
        {
            get
            {
                // Needs both a folder and its manager; with no folder PhotoManager is null and
                // this throws.
                return this.PhotoManager.GetPhotoDB(this.FolderId);
            }
        }

        #endregion

        #region IMedia Members
        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IMobileItemSync Members
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IVisualMedia Members
        /// <summary>
        /// The backup gives no location, so both coordinates read 0 and Resolution is empty.
        /// </summary>
        public double Longitude { get { return 0; } }

        public double Latitude { get { return 0; } }

        public Size Resolution { get { return System.Drawing.Size.Empty; } }
        #endregion
    }

    /// <summary>
    /// Represents a photo file on device.
    /// </summary>
    class CamPhoto : Photo, IVideo
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="photoid">The identifier of the photo file id.</param>
        /// <param name="fname">The file name of the photo file in mobile the manager.</param>
        /// <param name="createTime"></param>
        /// <param name="mediaType"></param>
        public CamPhoto(int photoid, string photoname, string fname, string localpath, DateTime createTime, MediaType mediaType)
            : base(photoid, photoname, fname, localpath, createTime, mediaType)
        { }

        /// <summary>
        /// Chains to Photo, so no New flag is set.
        /// </summary>
        public CamPhoto(int photoid, string name, string path, DateTime createTime, MediaType mediaType)
            : base(photoid, name, path, createTime, mediaType)
        { }

        /// <summary>
        /// All fields come from Photo.Assign.
        /// </summary>
        public CamPhoto(IPhotoInfo photoInfo)
            : base(photoInfo)
        {

        }

        #region IVisualMedia Members
        /// <summary>
        /// Redeclares Resolution with the same empty size as Photo's.
        /// </summary>
        public Size Resolution { get { return System.Drawing.Size.Empty; } }
        #endregion

        #region IVideo Members
        /// <summary>
        /// No length is known, so Duration reads 0.
        /// </summary>
        public double Duration { get { return 0; } }
        #endregion

        #region IBaseMetaInfo Members
        /// <summary>
        /// Metadata setters discard their value; getters give empty text, and Year gives 0.
        /// </summary>
        public string Artist
        {
            get { return string.Empty; }
            set { }
        }

        public string Album
        {
            get { return string.Empty; }
            set { }
        }

        public string Genre
        {
            get { return string.Empty; }
            set { }
        }

        public int Year
        {
            get { return 0; }
            set { }
        }
        #endregion
    }
}
