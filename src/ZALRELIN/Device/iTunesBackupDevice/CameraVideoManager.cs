/*
 * Builds the video list of an iTunes backup from its camera roll. On load it opens the backup's
 * photo database and walks the albums. Each video in a camera album whose file exists in the
 * backup becomes a Video in one folder. The sync state is set to Loading before the scan and to
 * Loaded after it.
 */
using System;
using System.IO;

using Syromex.IOSDatabase.Photos;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class CameraVideoManager : VideoManager
    {
        public CameraVideoManager(iTunesBackupDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// Created on first access of PhotoDB from the backup's photo database path and the device
        /// version, then reused.
        /// </summary>
        private IPhotoDB photoDB;
        public IPhotoDB PhotoDB
        {
            get
            {
                if (photoDB == null)
                {
                    photoDB = new PhotoDB5(Device.BackupDiretoryInfo.PhotoDBFullPath,Device.Version);
                }
                return photoDB;
            }
        }

        protected bool LoadCameraVideo()
        {
            try
            {
                // Music mode skips loading and reports success, leaving Folders and syncState
                // untouched.
                if (this.Device.IsMusicMode)
                {
                    return true;
                }
                syncState = SyncState.Loading;
                Folders.Clear();
                // Every video found goes into this one folder, created for the backup file path.
                VideoFolder camFolder = (VideoFolder)Folders.Add(this.Device.BackupDiretoryInfo.FilePath, MediaFolderCategory.Pictures);
                // Reading through the property opens the database here, so the field used a few
                // lines below is already set.
                IAlbumInfo[] temp = PhotoDB.GetAlbums();
                foreach (IAlbumInfo album in temp)
                {
                    switch (album.Category)
                    {
                        case AlbumCategory.Camera:
                            {
                                IAlbumInfo realAlbum = album;
                                IPhotoInfo[] pics = photoDB.GetPhotos(realAlbum.Id);
                                foreach (IPhotoInfo pic in pics)
                                {
                                    if (pic.Type == Syromex.IOSDatabase.Photos.PhotoType.Video)
                                    {
                                        string picPath = this.Device.BackupDiretoryInfo.GetPhotoPath(pic.Path);
                                        // Entries with no resolvable path or no file on disk are
                                        // skipped rather than failing the whole load.
                                        if (picPath == null || !File.Exists(picPath))
                                            continue;
                                        Video video = new Video(pic);
                                        video.Path = picPath;
                                        camFolder.Items.Add(video);
                                    }
                                }
                            }
                            break;
                    }
                }
                syncState = SyncState.Loaded;
                return true;
            }
            catch (System.Exception exp)
            {
                // On any exception the message is printed and false is returned, with syncState
                // left at Loading.
                Console.WriteLine(exp.Message);
                return false;
            }
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return LoadCameraVideo();
        }
    }
}
