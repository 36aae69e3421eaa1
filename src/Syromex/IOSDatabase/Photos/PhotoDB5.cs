using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace Syromex.IOSDatabase.Photos
{
    /// <summary>
    /// Photo database access for this layout; every query is passed to a Photo5Dao made in the
    /// constructor.
    /// </summary>
    public class PhotoDB5 : IPhotoDB, IDisposable
    {
        private const string mdFilePath = "/PhotoData/";
        private const string PhotoDbeFileName = "Photos.sqlite";
        private const string PhotoDbeFileNameWithShm = "-shm"; //Photos.sqlite-shm
        private const string PhotoDbeFileNameWithWal = "-wal"; //Photos.sqlite-wal
        private const string mdLibPath = "/Photos/Sync/";
        private const string mdLibUUIDFilePath = "/Photos/Sync/CurrentLibraryUUID.plist";
        private const string mdLibBackupFilePath = "/Photos/Sync/PhotoLibrary.plist.lastsynced";
        private const string mdLibSyncFilePath = "/Photos/Sync/PhotoLibrary.plist";
        private const string mdThumbPath = "/Photos/Thumbs/";

        private const string PhotoThumbWithExt = ".mthmb";
        private const int Thumbnail_SIZE = 500;
        private const int LowerLimitThumbSize = 12;
        private const int MaxThumbnailSize = 500;
        private const int DefaultQuality = 100;

        private int _addPhotoErrorCount;
        private int _addPhotoTotalCount;
        /// <summary>
        /// Never assigned in the shown code, so the null check in Dispose leaves it alone.
        /// </summary>
        private readonly SqliteHelper _photoDB; //albums and photos count.
        private readonly string _photoDbFileName; //이름
        private readonly int _photoDBLibrary; //Camera Roll, NewPhotoStream, PhotoLibrary
        private IPhotoDao _photoDBT; //Albums and Photos tables.
        private int _screenHeight;
        private int _screenWidth;
        private string _filePathCurrentLibraryUUID = Path.Combine(mdLibPath, "CurrentLibraryUUID.plist");
        private string _filePathPhotoLibraryBackup = Path.Combine(mdLibPath, "PhotoLibrary.plist.lastsynced");
        private string _filePathPhotoLibrarySync = Path.Combine(mdLibPath, "PhotoLibrary.plist");
        #region Constructor
        public PhotoDB5(string dbFilePath, System.Version version)
        {
            _photoDBT = new Photo5Dao(dbFilePath, version, AlbumCategory.Sampledata);
        }

        #endregion

        #region Destructor

        /// <summary>
        /// There is no GC.SuppressFinalize call, so the finalizer still runs after Dispose;
        /// Dispose(false) does nothing, so this causes no harm.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleanup managed objects by calling their Dispose() methods.
                if (_photoDB != null)
                {
                    _photoDB.Dispose();
                }
            }
        }

        ~PhotoDB5()
        {
            // The object is being garbage collected.
            Dispose(false);
        }

        #endregion

        #region Public methods IPhotoDB members

        public bool GetPhotoCount(out int count)
        {
            return _photoDBT.GetPhotoCount(out count);
        }

        public bool GetPhotoSize(out long size)
        {
            var ret = _photoDBT.GetPhotoSize(out size);
            return ret;
        }

        public IAlbumInfo[] GetAlbums()
        {
            return _photoDBT.GetAlbums();
        }

        IAlbumInfo IPhotoDB.GetAlbum(int id)
        {
            return GetAlbum(id);
        }

        public AlbumInfo5 GetAlbum(int id)
        {
            return _photoDBT.GetAlbum(id);
        }

        public IPhotoInfo[] GetPhotos(int albumId)
        {
            return _photoDBT.GetPhotos(albumId);
        }

        public PhotoInfo5 GetPhoto(int id)
        {
            return _photoDBT.GetPhoto(id);
        }

        IPhotoInfo IPhotoDB.GetPhoto(int id)
        {
            return GetPhoto(id);
        }

        #endregion
		/// <summary>
		/// Turns the bitmap in place according to EXIF tag 0x112 (Orientation); values other than
		/// 1, 3, 6 and 8, the mirrored cases, are left as they are.
		/// </summary>
		private static void AdjustExifOrientation(Bitmap bitmap)
        {
            #region adjust the orientation if necessary according to Exif orientation metadata.

            try
            {
                // GetPropertyItem throws ArgumentException when the tag is missing, which is why
                // that exception is caught and only logged at debug level.
                PropertyItem orientationPropertyItem =
                    bitmap.GetPropertyItem(0x112);
                if (orientationPropertyItem != null)
                {
                    // The value is read as a 16-bit integer in the machine's byte order.
                    switch ((EXIFOrientation)BitConverter.ToInt16(orientationPropertyItem.Value, 0))
                    {
                        case EXIFOrientation.Top/*1*/:
                            //The 0th row is at the visual top of the image,0行位于图片的视觉顶部（最上边）
                            //and the 0th column is the visual left-hand side.第0列是视觉左边（最左边）
                            //表示原始拍摄图片 什么都不用调整
                            break;
                        case EXIFOrientation.Bottom/*3*/:
                            //the 0th row is the visual bottom of the image. 0行位于图片的视觉底部
                            //and the 0th column is the visual right-hand side.第0列是视觉右边
                            //逆时针180度翻转
                            bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case EXIFOrientation.Left/*6*/:
                            //The 0th row is the visual left-hand side of the image.而第0行是视觉上左边
                            //The 0th column is the visual bottom.第0列表示视觉底部
                            //顺时针翻转90度
                            bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case EXIFOrientation.Right/*8*/:
                            //The 0th row is the visual right-hand side of the image. 0行第1列，1行第0列是右
                            //and The 0th column is the visual top. 对应该图片的1行 和 第0列
                            //逆时针翻转90度
                            bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                    }
                }
            }
            catch (ArgumentException ex)
            {
                Loger.WriteLine(String.Format("AdjustExifOrientation: exception={0}", ex.StackTrace),
                    LogerLevel.Debug);
            }

            #endregion
        }

        public static bool SpliteThumbs(Stream srcStream, string dir)
        {
            return true;
        }
    }
}
