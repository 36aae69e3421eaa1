
/*
 * Represents one favorite entry that links a media id to a folder id, with its values held in an
 * ItemRecord keyed by a FavoriteItemId built from both ids. The ids and the order live in the
 * record, while the resolved media and folder objects are held separately and set from outside.
 * The photo database is found through the owning favorite's parent, using this item's folder id.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class FavoriteItem : DeviceObject<FavoriteItem.ItemRecord>, IFavoriteItem
    {
        private IMedia media;
        private IMediaFolder folder;
        private Favorite parent;

        public FavoriteItem(Favorite parent, int foderId, int photoId, int order)
        {
            // The key pairs photo id with folder id, so the same photo in two folders gives two
            // distinct keys.
            this.Record = new ItemRecord()
                {
                    id = new FavoriteItemId(photoId, foderId),
                    folderid = foderId,
                    mediaId = photoId,
                    order = order
                };
            this.parent = parent;
        }

        /// <summary>
        /// Order defaults to 0 when it is not given.
        /// </summary>
        public FavoriteItem(Favorite parent, int foderId, int photoId)
            : this(parent, foderId, photoId, 0)
        {
        }

        /// <summary>
        /// Changes only mediaId; the key in id keeps the photo id it was built with.
        /// </summary>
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

        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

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

        public Syromex.IOSDatabase.Photos.IPhotoDB PhotoDB
        {
            // Needs parent and parent.Parent to be set; the database is chosen by this item's
            // folder id.
            get { return this.parent.Parent.GetPhotoDB(this.FolderId); }
        }

        public class ItemRecord : DataRecord
        {
            public FavoriteItemId id;
            public int order;
            public int mediaId;
            public int folderid;
        }

        public struct FavoriteItemId
        {
            private long photoId;
            private long folderId;

            public FavoriteItemId(long photoId, long folderId)
            {
                this.photoId = photoId;
                this.folderId = folderId;
            }

            /// <summary>
            /// Two keys are equal only when both the photo id and the folder id match.
            /// </summary>
            public override bool Equals(object other)
            {
                return other is FavoriteItemId && ((FavoriteItemId)other) == this;
            }

            public static bool operator ==(FavoriteItemId p1, FavoriteItemId p2)
            {
                return p1.photoId == p2.photoId && p1.folderId == p2.folderId;
            }

            public static bool operator !=(FavoriteItemId p1, FavoriteItemId p2)
            {
                return !(p1 == p2);
            }

            /// <summary>
            /// The photo id is XORed with the folder id rotated by 8 bits, then cut to 32 bits. For
            /// example, photo 1 in folder 1 gives 1 ^ 256 = 257.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)(photoId ^ RotateLeft(folderId, 8));
            }

            public static long RotateLeft(long value, int nBits)
            {
                // The bit count is taken modulo 32, and the two shifted copies of value are ORed
                // together. For example, value 1 with 8 bits gives (1<<8)|(1>>24) = 256.
                nBits %= 32;
                return (value << nBits) | (value >> (32 - nBits));
            }
        }
    }
}
