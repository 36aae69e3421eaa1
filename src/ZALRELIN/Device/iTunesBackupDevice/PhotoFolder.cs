/*
 * Represents one photo album as a data item that keeps its id, title, category, attributes and
 * album type in a FolderRecoder, together with the PhotoList of its photos. The folder subscribes
 * to the list's ItemChanged event, so adding, removing or replacing a photo marks the folder as
 * modified. Albums read from the database are mapped by Assign onto folder categories and
 * attributes, while folders built in code start as NewAdded Library albums. PhotoManager must be
 * set from outside before PhotoDB is used, and the database is looked up by this folder's id.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class PhotoFolder : DataItem<PhotoFolder.FolderRecoder>, IPhotoFolder
    {
        private PhotoList photos;
        private PhotoManager photoManager;

        /// <summary>
        /// Starts with id 0; Assign(int) can set the real id later.
        /// </summary>
        internal PhotoFolder(string title, MediaFolderCategory category, MediaAttributes attributes)
            : this(0, title, category, attributes)
        {
        }

        /// <summary>
        /// The new record keeps the given attributes, with NewAdded set on top.
        /// </summary>
        internal PhotoFolder(int id, string title, MediaFolderCategory category, MediaAttributes attributes)
        {
            // The list is created with this folder as its owner and hooked before the record is
            // set, so any later change to it flags the folder.
            this.photos = new PhotoList( this );
            ((DataItemListInternal)this.photos).ItemChanged += photos_ItemChanged;

            // The album type is always Library here, whatever category is passed.
            this.Record = new FolderRecoder( id, title, category, attributes, Syromex.IOSDatabase.Photos.AlbumCategory.Library);
            this.Record.attributes |= MediaAttributes.NewAdded;
        }

        internal PhotoFolder(Syromex.IOSDatabase.Photos.IAlbumInfo albumInfo)
        {
            this.photos = new PhotoList(this);
            ((DataItemListInternal)this.photos).ItemChanged += photos_ItemChanged;

            Assign(albumInfo);
        }

        /// <summary>
        /// Add, Remove and Set all move an Unmodified folder to modified; a folder in any other
        /// state, or any other action, leaves the state unchanged.
        /// </summary>
        void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Set:
                    {
                        if (this.ItemState == DataItemState.Unmodified)
                            this.SetModified();
                    }
                    break;
            }
        }

        /// <summary>
        /// Attributes are rebuilt from scratch, which drops any earlier NewAdded flag. Library and
        /// Camera albums become Protected, and Stream maps to PhotoStream without protection. Any
        /// other album category falls back to Camera with no attributes, while albumType still
        /// keeps the raw database value.
        /// </summary>
        internal void Assign(Syromex.IOSDatabase.Photos.IAlbumInfo albumInfo)
        {
            this.Record.id = albumInfo.Id;
            this.Record.title = albumInfo.Title;

            MediaFolderCategory category = MediaFolderCategory.Camera;
            MediaAttributes attributes = MediaAttributes.None;
            switch (albumInfo.Category)
            {
                case Syromex.IOSDatabase.Photos.AlbumCategory.Library:
                    category = MediaFolderCategory.Library;
                    attributes |= MediaAttributes.Protected;
                    break;
                case Syromex.IOSDatabase.Photos.AlbumCategory.Camera:
                    category = MediaFolderCategory.Camera;
                    attributes |= MediaAttributes.Protected;
                    break;
                case Syromex.IOSDatabase.Photos.AlbumCategory.Stream:
                    category = MediaFolderCategory.PhotoStream;
                    break;

            }
            Record.attributes = attributes;
            Record.category = category;
            Record.albumType = albumInfo.Category;
        }

        internal void Assign(int id)
        {
            this.Record.id = id;
        }

        internal void ResetNewAdded()
        {
            this.Record.attributes &= ~MediaAttributes.NewAdded;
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

        public Syromex.IOSDatabase.Photos.AlbumCategory AlbumType
        {
            get { return this.Record.albumType; }
        }

        public PhotoList Items
        {
            get { return this.photos; }
        }

        IPhotoList IPhotoFolder.Items
        {
            get { return this.photos; }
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
                return this.Record.title;
            }
            set
            {
                // The record is written only when the title actually differs.
                if (this.Title != value)
                {
                    this.Record.title = value;
                }
            }
        }

        /// <summary>
        /// A folder's path is its id as text, so id 12 gives "12"; PhotoFolderList.Find matches
        /// against this.
        /// </summary>
        public string Path
        {
            get { return this.Id.ToString(); }
        }

        public Syromex.IOSDatabase.Photos.IPhotoDB PhotoDB
        {
            get { return this.photoManager.GetPhotoDB( this.Id ); }
        }

        /// <summary>
        /// Handlers that are added are discarded, so SyncItem is never raised.
        /// </summary>
        public event SyncItemCompletedHandler SyncItem
        {
            add { }
            remove { }
        }

        public IAsyncTask GetThumbnail(Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Plain field storage for the folder; the parameterless constructor leaves every field at
        /// its default value.
        /// </summary>
        public class FolderRecoder : DataRecord
        {
            public FolderRecoder()
            {
            }

            public FolderRecoder(int id, string title, MediaFolderCategory category, MediaAttributes attributes, Syromex.IOSDatabase.Photos.AlbumCategory albumType)
            {
                this.id = id;
                this.title = title;
                this.category = category;
                this.attributes = attributes;
                this.albumType = albumType;
            }

            public int id;
            public string title;
            public MediaFolderCategory category;
            public MediaAttributes attributes;
            public Syromex.IOSDatabase.Photos.AlbumCategory albumType;
        }
    }
}
