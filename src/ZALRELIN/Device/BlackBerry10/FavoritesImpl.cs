/*
 * Keeps photo albums ("favorites") and their entries in memory for a PhotoManager, along with the
 * manager's list of photo folders. FavoriteFolders holds FavoriteFolder albums. Each album wraps a
 * FolderRecord, keeps attribute flags outside the record, and owns a FavoriteItems list of
 * FavoriteItem entries that link a media Guid to the album. Changes to an album's entries mark the
 * album modified while it is still Unchanged. Interface members that take object ids cast them to
 * Guid. PhotoFolderList looks up folders by category or path and builds a library folder on demand
 * when none exists.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using System.IO;
using System.Drawing;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Favourite albums held in memory only; all Load and Save calls return null.
    /// </summary>
    class FavoriteFolders : DataItemList<FavoriteFolder, IFavoriteFolder>, IFavoriteFolders
    {
        /// <summary>
        /// Passed to every album that Add creates; the album constructor asks it for the next int
        /// folder id.
        /// </summary>
        private PhotoManager owner;
        private SyncState syncState;

        public FavoriteFolders(PhotoManager owner)
        {
            this.owner = owner;
        }

        #region ISyncMember 成员
        #region Load
        // IFavoriteFolders Requirements
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public AsyncTask Load(bool forceReload)
        {
            return null;
        }

        #endregion
        #region Save
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return null;
        }
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }
        #endregion
        #endregion

        #region IFavoriteFolders 成员

        /// <summary>
        /// Shortcut for a Regular album, so the result carries ConstAttributes and New.
        /// </summary>
        public IFavoriteFolder Add(object defaultFolderId, string name)
        {
            return Add(defaultFolderId, FavoriteSubClass.Regular, name);
        }

        /// <summary>
        /// defaultFolderId must be a boxed Guid, or the cast throws InvalidCastException.
        /// </summary>
        public IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name)
        {
            // The id comes from owner.CreateNewFolderId() inside the constructor, and the uid is a
            // fresh Guid, so two adds with the same name give two distinct albums.
            FavoriteFolder folder = new FavoriteFolder(owner, (Guid)defaultFolderId, subClass, name);
            // This single-argument Add is the base list's Add, not a recursive call to the
            // overloads above.
            this.Add(folder);
            return folder;
        }

        IFavoriteFolder IFavoriteFolders.Find(object id)
        {
            // The id must be a Guid; any other type throws on the cast.
            return this.Find((Guid)id);
        }

        /// <summary>
        /// Linear scan by UID that returns the first match; the int IntId is not consulted, and
        /// null means no album has that uid.
        /// </summary>
        public IFavoriteFolder Find(Guid id)
        {
            foreach (FavoriteFolder folder in this)
            {
                if (folder.UID == id)
                {
                    return folder;
                }
            }
            return null;
        }

        #endregion

        #region ISyncMember 成员

        /// <summary>
        /// The sync interface members here are fixed constants, apart from SyncState, which returns
        /// the private field.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Full;
            }
        }

        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Save | MobileSyncSupports.Load;
            }
        }
        #endregion
        #region IFavoriteFolders 成员


        /// <summary>
        /// These explicit interface members forward to the base list so callers typed as
        /// IFavoriteFolders see IFavoriteFolder values.
        /// </summary>
        bool IFavoriteFolders.Contains(IFavoriteFolder value)
        {
            return base.Contains(value);
        }

        void IFavoriteFolders.Clear()
        {
            base.Clear();
        }

        bool IFavoriteFolders.Remove(IFavoriteFolder value)
        {
            return base.Remove(value);
        }

        void IFavoriteFolders.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IFavoriteFolder IFavoriteFolders.this[int index]
        {
            get
            {
                return base[index];
            }
        }


        #endregion

        #region IMobileReadSync 成员

        /// <summary>
        /// Exposes the base list's version counter through the read-sync interface.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get
            {
                return base.SyncVersion;
            }
        }

        #endregion
    }

    /// <summary>
    /// One album: its stored state lives in FolderRecord, while the attribute flags and the entry
    /// list live only on this object.
    /// </summary>
    class FavoriteFolder : DataItem<FavoriteFolder.FolderRecord>, IFavoriteFolder
    {
        public class FolderRecord : DataRecord
        {
            /// <summary>
            /// Int id handed out by PhotoManager for albums created here; uid below is the Guid key
            /// used by Find and IObjectIdKeyDataItem.Id.
            /// </summary>
            public int id;
            public Guid uid;
            public Guid defaultfolderid;
            public string title;
            public FavoriteSubClass subClass;
            /// <summary>
            /// Guid of the cover photo; GetThumbnail looks it up through the owner.
            /// </summary>
            public Guid keyPhotoId;
            public bool isVirtual;
            public MediaFolderCategory category;
            /// <summary>
            /// New records default to the Library category and to virtual; the folder's Category
            /// property still reports Album.
            /// </summary>
            public FolderRecord()
            {
                this.category = MediaFolderCategory.Library;
                this.isVirtual = true;
            }
        }

        private PhotoManager owner;
        /// <summary>
        /// Created in both constructors and bound to this folder, so changes to entries can flag
        /// this album as modified.
        /// </summary>
        private FavoriteItems items;
        /// <summary>
        /// Flags kept only in memory; they are not part of the record.
        /// </summary>
        private MediaAttributes attrs;

        /// <summary>
        /// Rebuilds a folder from a stored record. Regular and the three Latest* subclasses get
        /// ConstAttributes; any other subclass starts with no attributes. A New flag present before
        /// the switch is kept.
        /// </summary>
        public FavoriteFolder(PhotoManager owner, Guid defaultFolderId, FolderRecord albumInfo)
            : base(albumInfo)
        {
            this.owner = owner;
            // Items is built before the attribute logic, so the list exists even if a later step
            // throws.
            this.items = new FavoriteItems(this);
            // The caller's default folder id replaces whatever the stored record held.
            this.Record.defaultfolderid = defaultFolderId;
            // Captured before the switch so the New bit survives the reset to 0 in the default
            // case.
            MediaAttributes oldAttrs = this.attrs;
            switch (albumInfo.subClass)
            {
                case FavoriteSubClass.Regular:
                case FavoriteSubClass.LatestImported:
                case FavoriteSubClass.LatestTaken:
                case FavoriteSubClass.LatestViewed:
                    // Regular, LatestImported, LatestTaken and LatestViewed all take
                    // ConstAttributes; for example, a LatestTaken record gets the same flags as a
                    // Regular one.
                    this.attrs |= MediaAttributes.ConstAttributes;
                    break;
                default:
                    this.attrs = 0;
                    break;
            }
            if ((oldAttrs & MediaAttributes.New) == MediaAttributes.New)
            {
                attrs |= MediaAttributes.New;
            }
        }

        /// <summary>
        /// A new album takes the next folder id from the manager and a fresh uid, and is flagged
        /// New.
        /// </summary>
        public FavoriteFolder(PhotoManager owner, Guid defaultFolderId, FavoriteSubClass subClass, string name)
        {
            this.owner = owner;
            // This constructor fills a record from the base's default rather than a passed-in one;
            // the int id is taken from the manager at this point.
            this.Record.id = owner.CreateNewFolderId();
            // New marks an album created in this session; ResetNewAdded clears only that bit.
            this.attrs |= MediaAttributes.ConstAttributes | MediaAttributes.New;
            this.Record.defaultfolderid = defaultFolderId;
            this.Record.uid = Guid.NewGuid();
            this.Record.title = name;
            this.Record.subClass = subClass;
            this.items = new FavoriteItems(this);
        }

        /// <summary>
        /// Clears the New bit and keeps the rest, e.g. ConstAttributes|New becomes ConstAttributes.
        /// </summary>
        private void ResetNewAdded()
        {
            this.attrs &= ~MediaAttributes.New;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            // The cover lookup goes by Guid across all loaded photos. With no match, such as an
            // empty Guid, a task with false as its result is returned in place of a thumbnail.
            Photo photo = Owner.Find(KeyPhotoId);
            if (photo != null)
            {
                // The caller's stream, size, callback and state go straight to the photo's own
                // thumbnail call.
                return photo.GetThumbnail(destStream, resolution, completed, userState);
            }
            return new DummyAsyncTask(false, completed, userState);
        }

        #region IObjectIdKeyDataItem 成员

        /// <summary>
        /// The object key is the Guid uid, not the int IntId.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.uid; }
        }

        #endregion

        /// <summary>
        /// For albums created here this is the value from CreateNewFolderId; for loaded albums it
        /// is whatever the record holds.
        /// </summary>
        public int IntId
        {
            get
            {
                return Record.id;
            }
        }

        public Guid UID
        {
            get
            {
                return Record.uid;
            }
        }

        object IFavoriteFolder.DefaultFolderId
        {
            get
            {
                return  Record.defaultfolderid;
            }
        }

        public Guid DefaultFolderId
        {
            get
            {
                return Record.defaultfolderid;
            }
        }

        /// <summary>
        /// Bridges the object-typed cover id to KeyPhotoId; setting a non-Guid throws
        /// InvalidCastException, and setting null throws NullReferenceException on the unbox.
        /// </summary>
        object IFavoriteFolder.CoverMediaId
        {
            get
            {
                return KeyPhotoId;
            }
            set
            {
                KeyPhotoId = (Guid)value;
            }
        }

        /// <summary>
        /// Read by GetThumbnail, so changing it changes which photo gives the thumbnail.
        /// </summary>
        public Guid KeyPhotoId
        {
            get
            {
                return Record.keyPhotoId;
            }
            set
            {
                Record.keyPhotoId = value;
            }
        }

        public bool CanAdd
        {
            get
            {
                // True only if every bit of MediaAttributes.CanAdd is set in attrs.
                return (attrs & MediaAttributes.CanAdd) == MediaAttributes.CanAdd;
            }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        /// <summary>
        /// Always reports Album, whatever category the record holds (its default is Library).
        /// </summary>
        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Album; }
        }

        /// <summary>
        /// Fixed at construction; there is no setter.
        /// </summary>
        public FavoriteSubClass SubClass
        {
            get { return Record.subClass; }
        }

        /// <summary>
        /// Both Items properties return the same instance.
        /// </summary>
        IFavoriteItems IFavoriteFolder.Items
        {
            get
            {
                return items;
            }
        }
        public FavoriteItems Items
        {
            get
            {
                return items;
            }
        }

        public MediaAttributes Attributes
        {
            get
            {
                return attrs;
            }
        }

        public PhotoManager Owner
        {
            get
            {
                return owner;
            }
        }
    }

    /// <summary>
    /// Entry list of one album; it reports changes upward to that album.
    /// </summary>
    class FavoriteItems : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
    {
        /// <summary>
        /// The album whose ItemState is read and whose SetModified is called on changes.
        /// </summary>
        FavoriteFolder owner;

        internal FavoriteItems(FavoriteFolder owner)
        {
            this.owner = owner;
        }

        #region ISyncMember 成员

        /// <summary>
        /// Any add, delete or change of an entry marks the owning album modified, but only while
        /// the album is still Unchanged, so an Added or Deleted state is not overwritten.
        /// </summary>
        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            // The base handler runs first, then the owner's state is updated.
            base.OnItemChanged(e);
            switch (e.Action)
            {
                case DataItemAction.AddItem:
                case DataItemAction.DeleteItem:
                case DataItemAction.ChangeItem:
                    // For example, an album in the Added state that gains an entry stays Added
                    // instead of becoming Modified.
                    if (owner.ItemState == DataItemState.Unchanged)
                    {
                        owner.SetModified();
                    }
                    break;
            }
        }
        #endregion

        #region IFavoriteItems 成员

        /// <summary>
        /// Both ids must be boxed Guids; either cast throws on other types.
        /// </summary>
        IFavoriteItem IFavoriteItems.Add(object folderId, object photoId)
        {
            return Add((Guid)folderId, (Guid)photoId);
        }

        /// <summary>
        /// New entries get order 0 and a fresh id, and are flagged new; the same photo may be added
        /// more than once.
        /// </summary>
        public FavoriteItem Add(Guid folderId, Guid photoId)
        {
            // The folder id is stored as passed; it is not compared with the owning album's UID.
            FavoriteItem item = new FavoriteItem(owner, folderId, photoId, true);
            // This goes to the base list's Add with a FavoriteItem, not to this two-Guid overload.
            this.Add(item);
            return item;
        }

        IFavoriteItem IFavoriteItems.FindById(object id)
        {
            return this.FindById((Guid)id);
        }

        /// <summary>
        /// Matches the entry's own Id, not its MediaId, scanning from the front; null if none
        /// matches.
        /// </summary>
        public IFavoriteItem FindById(Guid id)
        {
            foreach (FavoriteItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        bool IFavoriteItems.RemoveById(object id)
        {
            return this.RemoveById((Guid)id);
        }

        /// <summary>
        /// Scans from the end and removes only the last entry whose id matches.
        /// </summary>
        public bool RemoveById(Guid id)
        {
            // For entries with ids [A, B, A], the loop removes index 2 and the A at index 0 stays.
            for (int i = this.Count - 1; i >= 0; --i)
            {
                FavoriteItem item = this[i];
                if (item.Id == id)
                {
                    this.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Typed indexer that hides the base one; the getter casts the base value.
        /// </summary>
        public new FavoriteItem this[int index]
        {
            get { return (FavoriteItem)base[index]; }
            // Replacing is done as a removal followed by an insert at the same index, so it is two
            // list operations rather than one.
            set { RemoveAt(index); Insert(index, value); }
        }

        bool IFavoriteItems.Contains(IFavoriteItem value)
        {
            return base.Contains(value);
        }

        void IFavoriteItems.Clear()
        {
            base.Clear();
        }

        bool IFavoriteItems.Remove(IFavoriteItem value)
        {
            return base.Remove(value);
        }

        void IFavoriteItems.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IFavoriteItem IFavoriteItems.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }

    /// <summary>
    /// One album entry: its record links a media Guid to a folder Guid with a sort order.
    /// </summary>
    class FavoriteItem : DataItem<FavoriteItem.ItemRecord>, IFavoriteItem
    {
        public class ItemRecord : DataRecord
        {
            /// <summary>
            /// The entry's own key, used by FindById and RemoveById; mediaId below is the photo it
            /// points to.
            /// </summary>
            public Guid id;
            public Guid mediaId;
            public Guid folderid;
            /// <summary>
            /// Sort position; entries added through FavoriteItems.Add start at 0, so several can
            /// share it.
            /// </summary>
            public int order;
            public MediaFolderCategory category;

            public ItemRecord()
            {
            }
        }

        private FavoriteFolder parent;
        /// <summary>
        /// Runtime links to folder and media objects, set by callers; they are not stored in the
        /// record.
        /// </summary>
        private IMediaFolder folder;
        private IMedia media;
        /// <summary>
        /// Set only through the constructors and cleared by ResetNewAdded.
        /// </summary>
        private bool isNewAdded;

        /// <summary>
        /// Rebuilds from a stored record, but the folder id passed here replaces the record's.
        /// </summary>
        public FavoriteItem(FavoriteFolder parent, Guid folderId, ItemRecord record)
            : base(record)
        {
            this.parent = parent;
            this.Record.folderid = folderId;
        }

        public FavoriteItem(FavoriteFolder parent,
            Guid folderId, Guid photoId, int order, bool isNewAdded)
        {
            this.parent = parent;
            this.isNewAdded = isNewAdded;
            // Each new entry gets its own Guid, so adding the same photo twice gives two entries
            // with different ids.
            this.Record.id = Guid.NewGuid();
            this.Record.folderid = folderId;
            this.Record.mediaId = photoId;
            this.Record.order = order;
        }

        /// <summary>
        /// Delegates with order 0.
        /// </summary>
        public FavoriteItem(FavoriteFolder parent, Guid forderId, Guid photoId, bool isNewAdded)
            : this(parent, forderId, photoId, 0, isNewAdded)
        {
        }

        private void ResetNewAdded()
        {
            this.isNewAdded = false;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        public Guid Id
        {
            get { return this.Record.id; }
        }

        public Guid MediaId
        {
            get
            {
                return Record.mediaId;
            }
        }
        object IFavoriteItem.FolderId
        {
            get
            {
                return Record.folderid;
            }
        }

        public Guid FolderId
        {
            get
            {
                return Record.folderid;
            }
        }

        object IFavoriteItem.MediaId
        {
            get
            {
                return Record.mediaId;
            }
        }

        public int Order
        {
            get
            {
                return Record.order;
            }
            set
            {
                Record.order = value;
            }
        }

        public IMedia Media
        {
            get
            {
                return this.media;
            }
            set
            {
                this.media = value;
            }
        }

        public IMediaFolder Folder
        {
            get
            {
                return this.folder;
            }
            set
            {
                this.folder = value;
            }
        }

        #region IObjectIdKeyDataItem 成员

        /// <summary>
        /// The object key is the entry Id Guid, not MediaId.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Id; }
        }

        #endregion
    }
    #region PhotoFolderList
    /// <summary>
    /// Photo folders of the manager; at least one Library folder always exists once LibraryFolder
    /// is read.
    /// </summary>
    class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        #region field
        /// <summary>
        /// Passed to the library folder that LibraryFolder creates when none exists.
        /// </summary>
        private PhotoManager owner;
        #endregion

        #region function
        internal PhotoFolderList(PhotoManager owner)
        {
            this.owner = owner;
        }

        #region IPhotoFolderList
        /// <summary>
        /// Add IPhotoFolder to IPhotoFolderList.
        /// </summary>
        public IPhotoFolder Add(string path, MediaFolderCategory category)
        {
            // Path and category are ignored. Every add resolves to the single library folder,
            // creating it if needed.
            return LibraryFolder;
        }        
        #endregion

        /// <summary>
        /// Initialization default PhotoFolder.
        /// </summary>
        public void InitDefaultFolders()
        {
            // Reading the properties is the work here: LibraryFolder creates the library folder if
            // missing. CameraFolder only searches and may give null.
            var folder=LibraryFolder;
            folder = CameraFolder;
        }
        #endregion

        #region API
        /// <summary>
        /// 获取相机目录(返回结构为PhotoFolder)
        /// </summary>
        public PhotoFolder CameraFolder
        {
            //Get the folder which was catgory same as MediaFolderCategory.CameraRoll.
            get
            {
                // Returns the first CameraRoll folder in list order; unlike LibraryFolder, nothing
                // is created when none matches.
                foreach (PhotoFolder item in this)
                {
                    if (item.Category == MediaFolderCategory.CameraRoll)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get
            {
                return CameraFolder;
            }
        }

        /// <summary>
        /// 获取图片库目录(返回结果为PhotoFolder)
        /// </summary>
        public PhotoFolder LibraryFolder
        {
            //Get the folder which was catgory same as MediaFolderCategory.Library.
            get
            {
                // The first Library folder wins if there are several.
                foreach (PhotoFolder item in this)
                {
                    if (item.Category == MediaFolderCategory.Library)
                    {
                        return item;
                    }
                }
                //make fake one for 9900,or will cause null reference exception
                PhotoFolder defaultPhotoFolder = new PhotoFolder(owner, 0, Guid.NewGuid(), DORLAVIO.Localization.ML.GetText("INF_PhotoLibrary", "Photo Library"), MediaFolderCategory.Library);
                // Added through ListAdd, and AcceptChanges is called on it straight away before it
                // is returned.
                base.ListAdd(defaultPhotoFolder);
                defaultPhotoFolder.AcceptChanges();
                // Later reads find this folder in the loop above, so only one fallback library
                // folder is ever created per list.
                return defaultPhotoFolder;
            }
        }

        /// <summary>
        /// Find the one photofolder object with the special path.Return null if there is no matched result.
        /// </summary>
        public PhotoFolder Find(string path)
        {
            // string.Compare treats two nulls as equal, so Find(null) returns the first folder
            // whose Path is null.
            foreach (PhotoFolder item in this)
            {
                // Case-insensitive comparison; the first matching folder wins.
                if (string.Compare(item.Path, path, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion
        IPhotoFolder IPhotoFolderList.Find(string path)
        {
            return Find(path);
        }

        #region IDataItemList 成员

        /// <summary>
        /// These explicit interface members forward to the base list and expose the typed
        /// IPhotoFolder indexer.
        /// </summary>
        void IPhotoFolderList.Clear()
        {
            base.Clear();
        }

        bool IPhotoFolderList.Remove(IPhotoFolder value)
        {
            return base.Remove(value);
        }

        void IPhotoFolderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IPhotoFolder IPhotoFolderList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
    #endregion
}
