/*
 * Loads the videos of an iCloud backup into folders and exposes them read-only. A load clears the
 * folder list, adds camera-roll videos from the backup's photo file records, then adds every file
 * found directly inside each subdirectory of the app video path. Both sources go into a single
 * folder titled with the backup time. A failure on one file or subdirectory is skipped so the rest
 * still load, and the sync state is set to Done at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.IOS;
using Syromex.iTunes;
using track = Syromex.iTunes.Track;
using Syromex.IOSDatabase.Photos;


namespace ZALRELIN.Device.iCloudBackup
{
    class VideoManager : ZALRELIN.Device.Backup.ReadSync, IVideoManager
    {
        private iCloudBackupDevice device;
        private VideoFolderList folderList;
        /// <summary>
        /// Extensions returned by SupportFileExtensions; the load methods check against
        /// cameraVideoFileExtensions instead.
        /// </summary>
        internal static string[] supportFileExtensions = new string[] { 
            "mp4", "3gp", "m4v", "mov", "m4p",
        };

        /// <summary>
        /// Lower-case extensions that IsCameraVideo checks against after lowering its input.
        /// </summary>
        private static List<string> cameraVideoFileExtensions = new List<string>() { 
            "mov", "mp4", "m4v", "3gp", "m4p" ,
        };
        public VideoManager(iCloudBackupDevice device)
        {
            this.device = device;
            this.folderList = new VideoFolderList(this);
        }

        public virtual IVideoFolderList Folders
        {
            get { return folderList; }
        }
        /// <summary>
        /// Sums the item counts of all folders; for example, folders holding 3 and 5 videos give 8.
        /// </summary>
        public virtual int VideoCount
        {
            get
            {
                int count = 0;
                foreach (VideoFolder folder in folderList)
                {
                    count += folder.Items.Count;
                }
                return count;
            }
        }
        public iCloudBackupDevice Device
        {
            get { return device; }
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.IncludeUserFolder | MobileSyncMethods.CustomFolder; }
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

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            // Built anew on each read from the device's screen size.
            get { return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.IOS); }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Read | MediaCapacitability.Export | MediaCapacitability.Play | MediaCapacitability.Preview; }
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clearing first means a repeated load rebuilds the folders rather than appending to
            // the previous ones.
            folderList.Clear();
            string path = device.BackupDiretoryInfo.AppVideoPath;
            // A missing app video path ends the load as Done after loading only the camera-roll
            // records.
            if (path == null || !Directory.Exists(path))
            {
                // In both branches UpdatePBRecord is called before LoadCameraRollVideo reads
                // PhotoFileRecords.
                device.BackupDiretoryInfo.UpdatePBRecord();
                LoadCameraRollVideo();
                this.syncState = SyncState.Done;
                return true;
            }
            if (device.BackupDiretoryInfo != null)
            {
                device.BackupDiretoryInfo.UpdatePBRecord();
            }
            bool assetResult = LoadCameraRollVideo();
            //遍历备份文件夹下的视频备份
            string[] folders = Directory.GetDirectories(path);
            VideoFolder folder = BackupTimeFolder();
            foreach (string systemFolder in folders)
            {
                try
                {
                    string[] totalFiles = Directory.GetFiles(systemFolder);
                    foreach (string file in totalFiles)
                    {
                        try
                        {
                            // Every file is taken as a video whatever its extension, with title,
                            // filename and extension derived from its path.
                            Video video = new Video(file, MediaCategoryType.PhotoCaptureVideo);
                            if (video != null)
                            {
                                // Size comes from the file on disk; a file that has vanished or
                                // cannot be read throws here, and the catch moves on to the next
                                // file.
                                video.Size = new FileInfo(file).Length;
                                folder.Items.Add(video);
                                video.AcceptChanges();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            continue;
                        }
                        finally
                        {
                        }
                    }
                    folder.AcceptChanges();

                }
                catch (System.Exception ex)
                {
                    continue;
                }
                finally
                {
                }
            }
            folderList.AcceptChanges();
            this.syncState = SyncState.Done;
            return true;
        }

        /// <summary>
        /// 获取当前备份的文件夹
        /// </summary>
        /// <returns></returns>
        private VideoFolder BackupTimeFolder()
        {
            // The backup time string is the folder title, so every call during one load lands on
            // the same folder. The first call creates it with category Custom, and later calls
            // find it by title.
            string backupSystemName = device.BackupDiretoryInfo.BackupTime;
            VideoFolder folder = null;
            lock (backupSystemName)
            {
                folder = folderList.FindByTitle(backupSystemName);
                if (folder == null)
                {
                    folder = folderList.Add(backupSystemName, MediaFolderCategory.Custom) as VideoFolder;
                    folder.Title = backupSystemName;
                }
                folderList.AcceptChanges();
            }
            return folder;
        }


        /// <summary>
        /// 是否是相机视频
        /// </summary>
        /// <param name="extension">扩展名</param>
        /// <returns></returns>
        private bool IsCameraVideo(string extension)
        {
            // A null or empty extension is never a camera video; any other extension is lowered
            // first, so "MOV" matches "mov".
            if (!string.IsNullOrEmpty(extension))
            {
                if (cameraVideoFileExtensions.Contains(extension.ToLower()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a video for each photo file record flagged isPhoto whose local file exists and
        /// whose recorded name has a camera video extension. For a record named "IMG_0001.MOV" the
        /// title is "IMG_0001" and the extension "MOV", while Path is the local copy. An error on
        /// one record skips it, and the method returns true on every path.
        /// </summary>
        private bool LoadCameraRollVideo()
        {
            try
            {
                VideoFolder folder = BackupTimeFolder();
                List<PBFileRecord> photoFileRecords = device.BackupDiretoryInfo.PhotoFileRecords;
                foreach (PBFileRecord fileRecord in photoFileRecords)
                {
                    try
                    {
                        if (fileRecord.isPhoto)
                        {
                            if (!string.IsNullOrEmpty(fileRecord.localfilepath))
                            {
                                if (File.Exists(fileRecord.localfilepath))
                                {
                                    string title = Path.GetFileNameWithoutExtension(fileRecord.name);
                                    string ex = Path.GetExtension(fileRecord.name).TrimStart('.');
                                    if (IsCameraVideo(ex))
                                    {
                                        Video video = new Video(fileRecord.localfilepath, title, fileRecord.name, ex, MediaCategoryType.PhotoCaptureVideo);
                                        if (video != null)
                                        {
                                            video.Size = new FileInfo(fileRecord.localfilepath).Length;
                                            folder.Items.Add(video);
                                            video.AcceptChanges();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }
                    finally
                    {
                    }
                }
                folder.AcceptChanges();
                return true;
            }
            catch (System.Exception ex)
            {
            }
            finally
            {
            }
            return true;
        }

    }
}
