/*
 * Represents one favorite album in an iCloud backup's photo library. It is either built from a
 * database album record or created locally by name. Its state lives in an ItemRecord holding the
 * database id, the id of the real album used as its default folder, and the title. A
 * MediaAttributes bit set tracks how the entry differs from the database. Each instance owns a
 * FavoriteItems list created with itself as owner, and reaches the photo database through its
 * parent FavoriteFolders.
 */
using System;
using ZALRELIN.Device.Backup;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class Favorite : DataItem<Favorite.ItemRecord>, IFavoriteFolder
    {
        public class ItemRecord : DataRecord
        {
            /// <summary>
            /// Database album id; it stays 0 for a favorite created by name until Assign(int) sets
            /// it.
            /// </summary>
            public int id;
            public int defaultfolderid; //默认分类相册ID
            public string title;
        }
        private FavoriteFolders parent;
        private FavoriteItems items;
        private MediaAttributes attrs;

        /// <summary>
        /// Assign replaces Record with a new instance, so defaultfolderid must be set after it;
        /// swapping these two lines would leave the default folder id at 0.
        /// </summary>
        public Favorite(FavoriteFolders parent, int defaultFolderId, IAlbumInfo albumInfo)
        {
            this.Assign(albumInfo);
            this.Record.defaultfolderid = defaultFolderId;
            this.items = new FavoriteItems(this);
            this.parent = parent;
        }

        public Favorite(FavoriteFolders parent, int defaultFolderId, string name)
        {
            // A favorite made by name has no database counterpart, so it starts flagged as new,
            // added, modified and renamed.
            this.attrs |= MediaAttributes.Added | MediaAttributes.Modified | MediaAttributes.NameEdited | MediaAttributes.New;
            this.Record = new ItemRecord { defaultfolderid = defaultFolderId, title = name };
            this.items = new FavoriteItems(this);
            this.parent = parent;
        }

        /// <summary>
        /// Rebuilds the record from an album and resets attrs. An album whose Category is None adds
        /// Added, Modified and New on top of the existing flags, and any other category clears all
        /// flags. A Deleted flag set before the call is restored in both cases. Example: attrs =
        /// Deleted with a non-None album goes to None, then back to Deleted.
        /// </summary>
        internal void Assign(IAlbumInfo albumInfo)
        {
            MediaAttributes attr = this.attrs;
            switch (albumInfo.Category)
            {
                case AlbumCategory.None:
                    this.attrs |= MediaAttributes.Added | MediaAttributes.Modified | MediaAttributes.New;
                    break;
                default:
                    this.attrs = MediaAttributes.None;
                    break;
            }
            if ((attr & MediaAttributes.Deleted) == MediaAttributes.Deleted)
                attrs |= MediaAttributes.Deleted;
            // The new record leaves defaultfolderid at 0; the first constructor sets it right
            // after this call.
            this.Record = new ItemRecord
            {
                id = albumInfo.Id,
                title = albumInfo.Title
            };
                      
        }

        internal void Assign(int id)
        {
            this.Record.id = id;
        }

        /// <summary>
        /// Clears only the New flag; Added, Modified and the other bits stay.
        /// </summary>
        internal void ResetNewAdded()
        {
            this.attrs &= ~MediaAttributes.New;
        }

        #region IObjectIdKeyDataItem Members

        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

        #endregion

        #region IFavoriteFolder Members

        public int Id
        {
            get { return this.Record.id; }
        }

        object IFavoriteFolder.DefaultFolderId
        {
            get { return this.Record.defaultfolderid; }
        }

        public int DefaultFolderId
        {
            get { return this.Record.defaultfolderid; }
        }

        public string Title
        {
            get { return this.Record.title; }
            set { this.Record.title = value; }
        }

        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Favorite; }
        }

        /// <summary>
        /// Asks the parent for the database, passing the default folder id.
        /// </summary>
        internal IPhotoDB PhotoDB
        {
            get { return this.parent.GetPhotoDB(this.DefaultFolderId); }
        }

        IFavoriteItems IFavoriteFolder.Items
        {
            get { return this.items; }
        }

        public FavoriteItems Items
        {
            get { return this.items; }
        }

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        public FavoriteFolders Parent
        {
            get { return this.parent; }
        }

        #endregion

        public FavoriteSubClass SubClass
        {
            get { return FavoriteSubClass.Smart; }

        }

        /// <summary>
        /// Always reports an empty Guid and ignores assignments.
        /// </summary>
        public object CoverMediaId
        {
            get {return Guid.Empty;}
            set { }
        }
    }

     
}
