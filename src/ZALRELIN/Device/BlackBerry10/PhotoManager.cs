/*
 * Presents a device's photos through IPhotoManager. Loading clears the folder list and fills the
 * library folder with paths from the device's media collector, while the save, prepare and clear
 * methods return null and do nothing. Photos get sequential integer ids during load and are found
 * again by a linear search over all folders. Readers take the shared syncRoot lock through
 * BeginRead and EndRead.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using ZALRELIN.Common;
using System.Threading;
using System.IO;
using System.Drawing;

namespace ZALRELIN.Device.BlackBerry10
{
    class PhotoManager : ReadSync, IPhotoManager
    {
        private BlackBerry10Device device;
        private PhotoFolderList folderList;
        private FavoriteFolders favorites;

        /// <summary>
        /// Both id counters start at 0 and are raised only by CreateNewFolderId and
        /// CreateNewPhotoId, so the first id each hands out is 1.
        /// </summary>
        private int maxfolderId;
        private int maxphotoId;
        private string libraryUUID;
        /// <summary>
        /// Lowercase extensions, without the dot, that GetPhotos accepts; files the collector
        /// returns with any other extension are not loaded.
        /// </summary>
        private List<string> supportExt = new List<string>() { "jpg", "jpeg", "gif", "png", "bmp", "tif", "tiff" };
        private object syncRoot = new object();

        internal PhotoManager(BlackBerry10Device device)
        {
            this.device = device;
            folderList = new PhotoFolderList(this);
            favorites = new FavoriteFolders(this);
        }

        /// <summary>
        /// The finalizer and Dispose both go to Dispose(bool), which releases nothing, so disposing
        /// has no effect beyond suppressing finalization.
        /// </summary>
        ~PhotoManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// No write-back is performed and no task is returned, so a caller gets null rather than
        /// something to wait on.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public void MarkNeedClearAll(bool needClearAll)
        {
        }

        /// <summary>
        /// Pre-increment returns the new value: with maxfolderId at 0, the call returns 1.
        /// </summary>
        public int CreateNewFolderId()
        {
            return ++maxfolderId;
        }

        public int CreateNewPhotoId()
        {
            {
                return ++maxphotoId;
            }
        }

        public string LibraryUUID
        {
            get
            {
                return libraryUUID;
            }
            set
            {
                libraryUUID = value;
            }
        }

        /// <summary>
        /// Searches every photo of every folder and returns the first one with a matching integer
        /// id, or null when none matches.
        /// </summary>
        internal Photo Find(int id)
        {
            foreach (PhotoFolder folder in folderList)
            {
                foreach (Photo photo in folder.Items)
                {
                    if (photo.IntId == id)
                    {
                        return photo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as the id overload, keyed on UID instead.
        /// </summary>
        internal Photo Find(Guid UID)
        {
            foreach (PhotoFolder folder in folderList)
            {
                foreach (Photo photo in folder.Items)
                {
                    if (photo.UID == UID)
                    {
                        return photo;
                    }
                 }
             }
             return null;
        }

        /// <summary>
        /// begin read phtoto
        /// </summary>
        public  void BeginRead()
        {
            // Blocks until syncRoot is free. The lock is re-entrant for the same thread, and
            // EndRead must be called on that thread, because Monitor.Exit throws
            // SynchronizationLockException otherwise.
            Monitor.Enter(this.syncRoot);
        }

        /// <summary>
        /// end read photo
        /// </summary>
        public void EndRead()
        {
            // Each EndRead must match an earlier BeginRead; one call too many throws.
            Monitor.Exit(this.syncRoot);
        }

        internal BlackBerry10Device Device
        {
            get
            {
                return device;
            }
        }

        public object SyncRoot
        {
            get
            {
                return syncRoot;
            }
        }

        public PhotoFolderList Folders
        {
            get
            {
                return folderList;
            }
        }
        IPhotoFolderList IPhotoManager.Folders
        {
            get
            {
                return this.folderList;
            }
        }
        #region IFavoriteManager 成员

        IFavoriteFolders IFavoriteManager.FavoriteFolders
        {
            get
            {
                return this.favorites;
            }
        }

        public FavoriteFolders Favorites
        {
            get
            {
                return this.favorites;
            }
        }

        #endregion

        /// <summary>
        /// Sums the item counts of all folders, not only the library folder.
        /// </summary>
        public int PhotoCount
        {
            get
            {
                int count = 0;
                foreach (PhotoFolder folder in this.folderList)
                {
                    count += folder.Items.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Counts only the library folder, which GetPhotos fills, and gives 0 when there is no
        /// library folder.
        /// </summary>
        public int LibraryPhotoCount
        {
            get
            {
                int count = 0;
                PhotoFolder folder = this.folderList.LibraryFolder;
                if (folder != null)
                {
                    count = folder.Items.Count;
                }
                return count;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.HelperSideDefault;
            }
        }
        //supported file extentions.
        private static string[] supportFileExtensions = new string[]{"jpg", "jpeg", "gif", "png", "bmp","tif","tiff","mov","mp4","m4v", "3gp"};
        /// <summary>
        /// Also lists video extensions, whereas loading filters with the photo-only supportExt
        /// list.
        /// </summary>
        public string[] SupportFileExtensions
        {
            get
            {
                return supportFileExtensions;
            }
        }

        public IEncodeParams EncodeParams
        {   
            get
            {
                return null;
            }
        }


        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.FolderName | MediaCapacitability.ThumbNail | MediaCapacitability.GPS;
            }
        }
        /// <summary>
        /// Rebuilds the folder contents from scratch on each load. Success returns true from inside
        /// the try; any exception is logged, then falls through to the error log and a return of
        /// false.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            try
            {
                this.folderList.ListClear();
                this.GetPhotos();
                return true;
            }
            catch (Exception e)
            {
                Loger.WriteLine(" PhotoManage Load", e);
            }            
            Loger.WriteLine(this.device.DeviceInfo.DisplayName + " PhotoManage Load Error", Common.LogLevel.Error);
            return false;
        }

        private void GetPhotos()
        {
            // Passing false leaves wallpapers out of the collected photos.
            string[] photoArray = device.MVPHelper.GetPhotos(false).ToArray();
            // With no paths, the library folder stays as OnLoad cleared it, and no changes are
            // accepted.
            if (photoArray.Length > 0)
            {
                PhotoFolder photoList = folderList.LibraryFolder;
                int id = 0;
                foreach (string photoFile in photoArray)
                {
                    // The extension is reduced to lowercase without dots, so "IMG_1.JPG" gives
                    // "jpg"; unsupported files do not use up an id.
                    if (supportExt.Contains(Path.GetExtension(photoFile).Trim(new char[]{'.'}).ToLower()))
                    {
                        // Ids count accepted files from 1, so three accepted files get 1, 2 and 3;
                        // maxphotoId is not changed here.
                        id++;
                        FileInfo file = new FileInfo(photoFile);
                        // The title is the file name without its extension; the date and size are
                        // read from the file on disk at load time.
                        PhotoInfo p = new PhotoInfo(id, Path.GetFileNameWithoutExtension(file.Name),photoFile, file.CreationTime,
                            MediaType.Picture, file.Length);
                        photoList.Items.Add(new Photo(p, photoList));
                    }
                }
                // Changes are accepted on the item collection and then on the folder, once all
                // photos have been added.
                photoList.Items.AcceptChanges();
                photoList.AcceptChanges();
            }
        }
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #region PhotoInfo
        /// <summary>
        /// Immutable description of one loaded photo, filled by GetPhotos and passed to the Photo
        /// constructor.
        /// </summary>
        public class PhotoInfo
        {
            private int id;
            private string title;
            private string path;
            private DateTime createTime;
            private MediaType type;
            private long size;

            public PhotoInfo(int id,string title, string path,DateTime createTime,MediaType type,long size)
            {
                this.id = id;
                this.title = title;
                this.path = path;
                this.createTime = createTime;
                this.type = type;
                this.size = size;
            }
            /// <summary>
            /// ID
            /// </summary>
            public int Id
            {
                get { return id; }
            }

            /// <summary>
            /// 照片标题
            /// </summary>
            public string Title
            {
                get { return title; }
            }

            /// <summary>
            /// 文件路径
            /// </summary>
            public string Path
            {
                get { return path; }
            }

            /// <summary>
            /// 创建时间
            /// </summary>
            public DateTime CreateTime
            {
                get { return createTime; }
            }

            /// <summary>
            /// type
            /// </summary>
            public MediaType Type
            {
                get { return type; }
            }

            /// <summary>
            /// 文件大小。
            /// </summary>
            public long Size
            {
                get { return size; }
            }
        }
        #endregion
    }
}
