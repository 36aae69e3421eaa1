/*
 * Loads the backup's photo database into an in-memory list of albums, each holding the photos and
 * videos whose files are present in the backup. OnLoad rebuilds that list. The database is opened
 * on first use through PhotoDB and then kept. Folders get a reference back to this manager during
 * loading, so their photos can reach the same database through Photo.PhotoManager. Each database
 * path is turned into a local file path, and entries without a file are skipped. Save, ClearAll
 * and PrepareSave throw, and the reported capability is read only.
 */
using System;
using System.IO;
using ZALRELIN.Device.Backup;
using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The albums of the backup's photo database with the photos and camera videos whose files the
    /// backup holds. Read-only: saving and clearing are not supported.
    /// </summary>
    internal class PhotoManager : ReadSync, IPhotoManager
    {
        /// <summary>
        /// Written in lowercase without the leading dot, the same form Photo uses for its
        /// Extension.
        /// </summary>
        private static string[] supportFileExtensions = new String[] { "jpg", "jpeg", "gif", "png", "bmp", "wbmp", "tif", "tiff" };

        private iTunesBackupDevice device;
        private IPhotoDB photoDB;
        private PhotoFolderList folderList;

        public PhotoManager(iTunesBackupDevice device)
        {
            this.device = device;
            this.folderList = new PhotoFolderList(this);
        }

        public iTunesBackupDevice Device
        {
            get { return device; }
        }

        public PhotoFolderList Folders
        {
            get { return folderList; }
        }

        IPhotoFolderList IPhotoManager.Folders
        {
            get { return folderList; }
        }

        /// <summary>
        /// Counted folder by folder, so a photo in two albums counts twice.
        /// </summary>
        public int PhotoCount
        {
            get
            {
                int count = 0;
                foreach (PhotoFolder folder in folderList)
                {
                    count += folder.Items.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// The backup keeps no favourite folders.
        /// </summary>
        public IFavoriteFolders FavoriteFolders
        {
            get { return null; }
        }

        /// <summary>
        /// folderId is not used: every album shares the one database, so Photo.PhotoDB gets the
        /// same instance whatever its folder.
        /// </summary>
        internal IPhotoDB GetPhotoDB(int folderId)
        {
            return this.PhotoDB;
        }

        /// <summary>
        /// Opened on first use and kept.
        /// </summary>
        public IPhotoDB PhotoDB
        {
            get
            {
                if (photoDB == null)
                {
                    // Nothing here resets the field, so later loads reuse this instance with the
                    // path and version given the first time.
                    photoDB = new PhotoDB5(device.BackupDiretoryInfo.PhotoDBFullPath, device.Version);
                }
                return photoDB;
            }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.CanRead; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A backup without a photo database, and music mode, load no albums. Photos whose file
        /// the backup lacks are left out.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clearing first makes a repeated load rebuild the list instead of adding duplicates.
            // In music mode, or when the database file is missing, the list stays empty and the
            // load still reports success.
            folderList.ListClear();
            if (device.IsMusicMode || !File.Exists(device.BackupDiretoryInfo.PhotoDBFullPath))
            {
                return true;
            }
            try
            {
                foreach (IAlbumInfo info in PhotoDB.GetAlbums())
                {
                    PhotoFolder folder = new PhotoFolder(info);
                    // Set before any photo is added, because Photo.PhotoManager and Photo.PhotoDB
                    // go through the parent folder to reach this manager.
                    folder.PhotoManager = this;
                    folderList.ListAdd(folder);
                    foreach (IPhotoInfo photo in PhotoDB.GetPhotos(info.Id))
                    {
                        // GetPhotoPath gives the local path for the database entry. A null result
                        // or a missing file drops the photo from its album without any error.
                        string path = device.BackupDiretoryInfo.GetPhotoPath(photo.Path);
                        if (path == null || !File.Exists(path))
                        {
                            continue;
                        }
                        // Video entries become CamPhoto. Every other type becomes Photo, whose
                        // Assign turns the database Photo type into Image.
                        Photo p = photo.Type == Syromex.IOSDatabase.Photos.PhotoType.Video ? new CamPhoto(photo) : new Photo(photo);
                        // Replaces the database path that Assign stored with the local file path,
                        // which Read and Open then use.
                        p.Path = path;
                        // A size of zero or less from the database is replaced by the file's
                        // length; for example, size 0 with a 2,048-byte file gives 2048.
                        if (p.Size <= 0)
                        {
                            p.Size = new FileInfo(path).Length;
                        }
                        p.Parent = folder;
                        folder.Items.ListAdd(p);
                    }
                }
                // Runs only after every album and photo has been added, so the accepted state
                // covers the whole load.
                folderList.AcceptChanges();
                foreach (PhotoFolder folder in folderList)
                {
                    folder.Items.AcceptChanges();
                }
                return true;
            }
            catch (Exception e)
            {
                // An exception while reading any album ends the load with false. Albums and photos
                // added before the failure stay in the list.
                Loger.WriteLine("Load photos: " + e.Message, LogerLevel.Error);
                return false;
            }
        }
    }
}
