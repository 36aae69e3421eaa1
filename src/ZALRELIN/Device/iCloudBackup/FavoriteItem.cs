/*
 * Represents one photo's membership in a favorite album, keyed by the pair of photo id and folder
 * id. The record stores that key together with separate copies of the media and folder ids and a
 * sort order. The linked media and folder objects are held only in fields set from outside.
 * Database access goes up through the owning Favorite to its FavoriteFolders.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class FavoriteItem : DataItem<FavoriteItem.ItemRecord>, IFavoriteItem
    {
        public class ItemRecord : DataRecord
        {
            public FavoriteItemId id;
            public int order;
            public int mediaId;
            public int folderid;
        }
        /// <summary>
        /// Value key: two keys are equal only when both the photo id and the folder id match, and
        /// Equals accepts only a boxed FavoriteItemId.
        /// </summary>
        public struct FavoriteItemId
        {
            private long photoId, folderId;

            public FavoriteItemId(long photoId, long folderId)
            {
                this.photoId = photoId;
                this.folderId = folderId;
            }

            public override bool Equals(object other)
            {
                return other is FavoriteItemId && (FavoriteItemId)other == this;
            }

            public static bool operator ==(FavoriteItemId p1, FavoriteItemId p2)
            {
                return p1.photoId == p2.photoId && p1.folderId == p2.folderId; ;
            }

            public static bool operator !=(FavoriteItemId p1, FavoriteItemId p2)
            {
                return !(p1 == p2);
            }

            /// <summary>
            /// Mixes the folder id into the photo id and truncates to 32 bits. Example: photoId 5
            /// and folderId 1 give RotateLeft(1, 8) = 256, and 5 ^ 256 = 261.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)(photoId ^ RotateLeft(folderId, 8));
            }

            /// <summary>
            /// nBits is reduced modulo 32, and the right shift uses 32 - nBits. With 8, the result
            /// is value shifted left 8 bits ORed with value shifted right 24 bits; the right shift
            /// is arithmetic because Int64 is signed.
            /// </summary>
            public static Int64 RotateLeft(Int64 value, int nBits)
            {
                nBits %= 32;
                return (value << nBits) | (value >> (32 - nBits));
            }
        }

        private IMedia media;
        private IMediaFolder folder;
        private Favorite parent;
        
        /// <summary>
        /// The key is built as (photoId, foderId), the reverse of the parameter order; folderid and
        /// mediaId keep plain copies of the same two values.
        /// </summary>
        public FavoriteItem(Favorite parent, int foderId, int photoId, int order)
        {
            this.Record = new ItemRecord { id = new FavoriteItemId(photoId, foderId),  
                folderid = foderId, mediaId = photoId, order = order };
            this.parent = parent;
        }

        /// <summary>
        /// Order defaults to 0.
        /// </summary>
        public FavoriteItem(Favorite parent, int foderId, int photoId)
            : this(parent, foderId, photoId, 0)
        {
        }

        private void Assign(int mediaId)
        {
            this.Record.mediaId = mediaId;
        }

        public FavoriteItemId Id
        {
            get { return this.Record.id; }
        }

        public int MediaId
        {
            get { return this.Record.mediaId; }
        }
        #region IObjectIdKeyDataItem Members

        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

        #endregion

        #region IFavoriteItem Members

        object IFavoriteItem.FolderId
        {
            get { return this.Record.folderid; }
        }

        public int FolderId
        {
            get { return this.Record.folderid; }
        }

        object IFavoriteItem.MediaId
        {
            get { return this.Record.mediaId; }
        }

        public int Order
        {
            get { return this.Record.order; }
            set { this.Record.order = value; }
        }

        public IMedia Media
        {
            get { return this.media; }
            set { this.media = value; }
        }

        public IMediaFolder Folder
        {
            get { return this.folder; }
            set { this.folder = value; }
        }

        #endregion

        /// <summary>
        /// Resolves the database through the owning favorite's parent, passing this item's folder
        /// id rather than the favorite's default folder id.
        /// </summary>
        public Syromex.IOSDatabase.Photos.IPhotoDB PhotoDB
        {
            get { return this.parent.Parent.GetPhotoDB(this.FolderId); }
        }
    }
}
