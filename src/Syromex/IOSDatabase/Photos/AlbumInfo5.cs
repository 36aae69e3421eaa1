namespace Syromex.IOSDatabase.Photos
{
    /// <summary>
    /// An album row of Photos.sqlite (ZGENERICALBUM), or the root Library album that has no row.
    /// kind is the row's ZKIND, set only where an album is written.
    /// </summary>
    public class AlbumInfo5 : IAlbumInfo
    {
        public int kind;
        private readonly int id;
        private readonly AlbumCategory category;
        private readonly AlbumKind albumKind;
        private readonly int photoCount;
        private readonly int keyPhotoId;
        private readonly byte[] uid;

        public AlbumInfo5(int id, AlbumCategory category, AlbumKind albumKind, string title, int photoCount, int keyPhotoId, byte[] uid)
        {
            this.id = id;
            this.category = category;
            this.albumKind = albumKind;
            this.Title = title;
            this.photoCount = photoCount;
            this.keyPhotoId = keyPhotoId;
            this.uid = uid;
        }

        #region Propertys

        public int Id { get { return id; } }

        public string Title { get; set; }

        public int PhotoCount { get { return photoCount; } }

        public AlbumCategory Category { get { return category; } }

        public AlbumKind Kind { get { return albumKind; } }

        /// <summary>
        /// ZUUID as 16 bytes.
        /// </summary>
        public byte[] UidData { get { return uid; } }

        #endregion
    }
}
