using System;

namespace Syromex.IOSDatabase.Photos
{
    /// <summary>
    /// An asset row of Photos.sqlite (ZGENERICASSET with its ZADDITIONALASSETATTRIBUTES size).
    /// </summary>
    public class PhotoInfo5 : IPhotoInfo
    {
        public int thumbnailindex;
        public DateTime modifydate;
        private readonly int id;
        private readonly string title;
        private readonly string path;
        private readonly byte[] uid;
        private readonly AlbumCategory category;
        private readonly DateTime createTime;
        private readonly PhotoType type;
        private readonly long size;

        /// <summary>
        /// A photo just added to the library (ZSAVEDASSETTYPE 256), with no size yet.
        /// </summary>
        public PhotoInfo5(int id, string title, string path, byte[] uid, DateTime createTime, PhotoType type)
            : this(id, title, path, uid, AlbumCategory.Library, createTime, type, 0)
        {
        }

        public PhotoInfo5(int id, string title, string path, byte[] uid, AlbumCategory category, DateTime createTime, PhotoType type, long size)
        {
            this.id = id;
            this.title = title;
            this.path = path;
            this.uid = uid;
            this.category = category;
            this.createTime = createTime;
            this.type = type;
            this.size = size;
        }

        public int Id { get { return id; } }

        public string Title { get { return title; } }

        /// <summary>
        /// ZDIRECTORY/ZFILENAME, relative to the device's media folder.
        /// </summary>
        public string Path { get { return path; } }

        public long Size { get { return size; } }

        public AlbumCategory Category { get { return category; } }

        public DateTime CreateTime { get { return createTime; } }

        public PhotoType Type { get { return type; } }

        /// <summary>
        /// ZUUID as 16 bytes.
        /// </summary>
        public byte[] UidData { get { return uid; } }
    }
}
