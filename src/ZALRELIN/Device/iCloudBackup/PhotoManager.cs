/*
 * Loads the photos of an iCloud backup into folders and exposes them, along with the favorite
 * albums, through the device's photo and favorite interfaces. Loading clears the folder list and
 * then reads one of two sources. If the photo database file exists, it reads one folder per real
 * album; otherwise it reads the backup's photo file records into a folder named by the backup
 * time. Images found under the app photo path are then added to that same backup-time folder. The
 * photo database is opened lazily and shared with the favorite folders, and a counter hands out
 * ids to photos that come from files rather than from the database.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device.Backup;
using Syromex.IOSDatabase.Photos;
using System.Text.RegularExpressions;


namespace ZALRELIN.Device.iCloudBackup
{
    internal partial class PhotoManager : ReadSync, IPhotoManager, IFavoriteManager
    {
        /// <summary>
        /// Returned as-is by SupportFileExtensions; it lists the same image types as
        /// cameraPhotoFileExtensions.
        /// </summary>
        protected static string[] supportFileExtensions = new String[] {"jpg", "jpeg", "gif", "png", 
            "bmp", "wbmp", "tif", "tiff" };

        /// <summary>
        /// Entries are lowercase and carry no leading dot, matching the form IsCameraPhoto builds
        /// from a file name.
        /// </summary>
        static List<string> cameraPhotoFileExtensions = new List<string> { "jpg", "jpeg", "gif", "png", "bmp", "wbmp", "tif", "tiff" };


        static List<string> cameraVideoFileExtensions = new List<string> { "mov", "mp4", "m4v", "3gp", "m4p" };


        private iCloudBackupDevice device;
        private IPhotoDB photoDB;
        private PhotoFolderList folderList;
        private FavoriteFolders favorites;
        /// <summary>
        /// The last id handed out by GetSutiablePhotoID. It is never reset, so ids keep rising
        /// across reloads.
        /// </summary>
        int maxPhotoID = 0;
        
        public PhotoManager(iCloudBackupDevice device)
        {
            this.device = device;
            this.folderList = new PhotoFolderList(this);
            this.favorites = new FavoriteFolders(this);
        }

        #region IPhotoManager Members

        public PhotoFolderList Folders
        {
            get { return folderList; }
        }

        IPhotoFolderList IPhotoManager.Folders
        {
            get { return this.folderList; }
        }

        IFavoriteFolders IFavoriteManager.FavoriteFolders
        {
            get { return this.favorites; }
        }
                
        public FavoriteFolders Favorites
        {
            get { return this.favorites; }
        }

        /// <summary>
        /// Sums the item counts over every folder, including the backup-time folder.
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
        /// Counts only the Photo-category folder, giving 0 when there is none.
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
        #endregion

        /// <summary>
        /// folderId is ignored; every folder shares one database.
        /// </summary>
        internal IPhotoDB GetPhotoDB(int folderId)
        {
            return this.PhotoDB;
        }

        /// <summary>
        /// Created on first access from the backup's photo database path and the device version,
        /// then cached for every later call.
        /// </summary>
        public IPhotoDB PhotoDB
        {
            get
            {
                if (photoDB == null)
                {
                    photoDB = new PhotoDB5(device.BackupDiretoryInfo.PhotoDBFullPath, device.Version);
                }
                return photoDB;
            }
        }

        #region IMobileWriteSync Members

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Refresh | MobileSyncMethods.FullSync; }
        }

        #endregion

        #region IFavoriteManager Members

        public IFavoriteFolders FavoriteFolders
        {
            get { return this.favorites; }
        }

        #endregion

        #region IMediaCapacitability Members

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        #endregion

        public iCloudBackupDevice Device
        {
            get { return device; }
        }

        void LoadFavoriteFolders()
        {
        }
        #region IMediaCapacitability Members


        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Thumbnail | MediaCapacitability.WriteDevice | MediaCapacitability.ReadDevice | MediaCapacitability.ReadiTunesLib | MediaCapacitability.WriteiTunesLib; }
        }

        #endregion

        /// <summary>
        /// Photo loading always goes through LoadPhoto; the favorite albums have their own OnLoad
        /// in FavoriteFolders.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, Object userState)
        {
            return LoadPhoto(task);
        }

        /// <summary>
        /// Pre-increments the counter, so the first call returns 1, the next 2, and so on.
        /// </summary>
        public int GetSutiablePhotoID()
        {
            return maxPhotoID += 1;
        }

        /// <summary>
        /// Adds image files from each subdirectory of the app photo path to the backup-time folder.
        /// Files directly under the root are not read, and a null or missing root counts as
        /// success.
        /// </summary>
        bool LoadiCloudAppPhoto()
        {
            string appRootPath = this.device.BackupDiretoryInfo.AppPhotoPath;
            if (appRootPath == null || !Directory.Exists(appRootPath))
                return true;

            var folders = Directory.GetDirectories(appRootPath);
            PhotoFolder folder = BackupTimeFolder();


            Regex regex = new Regex(@"^.*@[1,2,3,4]x\.png$", RegexOptions.IgnoreCase);

            foreach (var dir in folders)
            {
                try
                {      
                    var filePaths = Directory.GetFiles(dir);
                    foreach (var file in filePaths)
                    {
                        // A failure on one file skips only that file, while a failure listing a
                        // directory skips that whole directory.
                        try
                        {
                            if (regex.IsMatch(Path.GetFileName(file)))
                                continue;

                            string name = Path.GetFileNameWithoutExtension(file);
                            string extension = Path.GetExtension(file).TrimStart(new char[] { '.' });

                            Photo photo = null;

                            if (this.IsCameraPhoto(extension))
                            {
                                // File-based photos get a generated id and the current time as
                                // their date.
                                photo = new Photo(GetSutiablePhotoID(), name, file, DateTime.Now, MediaType.Image);
                            }

                            if (photo != null)
                            {
                                photo.Size = new FileInfo(file).Length;
                                folder.Items.Add(photo);
                                photo.AcceptChanges();
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        finally
                        {
                        }
                    }
                    folder.AcceptChanges();
                }
                catch (Exception)
                {
                    continue;
                }
                finally
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Lowercases the extension before the lookup, so "PNG" counts as a photo; null or empty
        /// gives false.
        /// </summary>
        private bool IsCameraPhoto(string extension)
        {
            if (!string.IsNullOrEmpty(extension))
            {
                if (cameraPhotoFileExtensions.Contains(extension.ToLower()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same rule as IsCameraPhoto, against the video extension list.
        /// </summary>
        private bool IsCameraVideo(string extension)
        {
            if (!string.IsNullOrEmpty(extension))
            {
                if (cameraVideoFileExtensions.Contains(extension.ToLower()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the folder titled with the backup time, creating a Custom folder with that title
        /// if none is found. Within one load, camera-roll and app photos therefore land in the same
        /// folder. LoadPhoto clears the list before the next load.
        /// </summary>
        PhotoFolder BackupTimeFolder()
        {
            string title = this.device.BackupDiretoryInfo.BackupTime;
            PhotoFolder folder = null;
            lock (title)
            {
                folder = folderList.FindByTitle(title); 
                if(folder == null)
                {

                    folder = new PhotoFolder(title, MediaFolderCategory.Custom, MediaAttributes.None);
                    this.folderList.Add(folder);
                }

                this.folderList.AcceptChanges();

            }
            return folder;
        }
        /// <summary>
        /// Used when no photo database file exists. It turns each photo file record that has an
        /// existing local file into a Photo in the backup-time folder. The name and extension come
        /// from the record's name, and the size from the local file.
        /// </summary>
        bool LoadCameraRollPhoto()
        {
            try
            {
                
                PhotoFolder folder = BackupTimeFolder();

                List<PBFileRecord> fileRecords = this.device.BackupDiretoryInfo.PhotoFileRecords;

                foreach (PBFileRecord fileRecord in fileRecords)
                {
                    try
                    {
                        if (fileRecord.isPhoto)
                        {
                            // Records without a local path, or whose file no longer exists, are
                            // skipped.
                            if (String.IsNullOrEmpty(fileRecord.localfilepath))
                                continue;
                            if (!File.Exists(fileRecord.localfilepath))
                                continue;
                            string name = Path.GetFileNameWithoutExtension(fileRecord.name);
                            string extension = Path.GetExtension(fileRecord.name).TrimStart(new char[] { '.' });

                            Photo photo = null;

                            if (this.IsCameraPhoto(extension))
                            {
                                photo = new Photo(GetSutiablePhotoID(), name, fileRecord.name, fileRecord.localfilepath, DateTime.Now, MediaType.Image);
                            }

                            if (photo != null)
                            {
                                photo.Size = new FileInfo(fileRecord.localfilepath).Length;
                                folder.Items.Add(photo);
                                photo.AcceptChanges();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    finally
                    {
                    }
                }
                folder.AcceptChanges();
            }
            catch (Exception)
            {
            }
            finally
            {
            }

            


            return true;
        }

        /// <summary>
        /// Builds one PhotoFolder per real album in the database and fills it with the photos and
        /// videos whose resolved backup file exists. Any exception stops the whole pass and returns
        /// false, leaving the folders added so far in the list.
        /// </summary>
        bool LoadPhotoDataBase()
        {
                
            try
            {
                // Going through the property here creates the database object, which the later
                // direct use of the photoDB field depends on.
                IAlbumInfo[] albums = PhotoDB.GetAlbums();

                Dictionary<int, PhotoFolder> indexFolders = new Dictionary<int, PhotoFolder>();

                foreach (IAlbumInfo info in albums)
                {
                    if (info.Kind == AlbumKind.Real)
                    {
                        PhotoFolder photoFolder = new PhotoFolder(info);
                        folderList.ListAdd(photoFolder);
                        photoFolder.PhotoManager = this;
                        // A repeated folder id makes Add throw, which ends the pass through the
                        // catch below.
                        indexFolders.Add(photoFolder.Id, photoFolder);

                        IPhotoInfo[] photos = photoDB.GetPhotos(photoFolder.Id);
                        foreach (IPhotoInfo photo in photos)
                        {
                            // Maps the database path to a file inside the backup; photos whose
                            // file cannot be found are left out.
                            string path = this.Device.BackupDiretoryInfo.GetPhotoPath(photo.Path);
                            if (path == null || !File.Exists(path))
                                continue;

                            Photo p;
                            if (photo.Type == Syromex.IOSDatabase.Photos.PhotoType.Photo)
                            {
                                p = new Photo(photo);
                                
                            }
                            else if (photo.Type == Syromex.IOSDatabase.Photos.PhotoType.Video)
                            {
                                // A video takes its size from the file when the database gives 0
                                // or less; an image keeps whatever size the Photo constructor set.
                                p = new CamPhoto(photo);
                                if (p.Size <= 0)
                                {
                                    p.Size = new FileInfo(path).Length;
                                }
                            }
                            else
                                p = null;
                            if (p != null)
                            {
                                // Path is replaced with the resolved local path for every kept
                                // item.
                                p.Path = path;
                                photoFolder.Items.ListAdd(p);
                                p.AcceptChanges();
                            }
                        }
                        photoFolder.Items.AcceptChanges();
                        photoFolder.AcceptChanges();
                    }
                }
            }
            catch
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// 加载相片
        /// </summary>
        /// <param name="task"></param>
        protected bool LoadPhoto(AsyncTask task)
        {
            try
            {
                // Clearing first means a reload rebuilds every folder, including the backup-time
                // one.
                folderList.ListClear();
                syncState = SyncState.Loading;
                if (device.BackupDiretoryInfo != null)
                {
                    this.device.BackupDiretoryInfo.UpdatePBRecord();
                }

                // The presence of the database file decides the source: database albums when
                // present, otherwise the backup's photo file records.
                if (System.IO.File.Exists(device.BackupDiretoryInfo.PhotoDBFullPath))
                {
                    LoadPhotoDataBase();
                }
                else
                {
                    LoadCameraRollPhoto();
                }
                // Runs after either source, creating the backup-time folder if the database path
                // did not.
                LoadiCloudAppPhoto();

                folderList.AcceptChanges();
                syncState = SyncState.Loaded;
                return true;
            }
            catch
            {
                // Exceptions not handled inside the loaders, such as from UpdatePBRecord, end here
                // with the state set to Error.
                syncState = SyncState.Error;
                return false;
            }
        }
    }
}
