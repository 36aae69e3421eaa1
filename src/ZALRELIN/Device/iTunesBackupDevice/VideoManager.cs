/*
 * Gives read-only access to videos for a backup device through one folder list created with the
 * manager. VideoCount and EncodeParams are computed afresh on each read. Capabilities report
 * reading only, and no sync methods are supported. Save, ClearAll and PrepareSave throw. OnLoad
 * reports success without reading anything, so folders hold only what is added to them elsewhere.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// Read-only video manager over a backup: the subclass loads the folders; saving and clearing
    /// are not supported.
    /// </summary>
    class VideoManager : ReadSync, IVideoManager
    {
        /// <summary>
        /// A single static array shared by every manager; SupportFileExtensions returns this same
        /// instance, so a change made through it is seen by all.
        /// </summary>
        private static string[] supportFileExtensions = new string[] { "mp4", "3gp", "m4v", "mov", "m4p" };

        private iTunesBackupDevice device;
        private VideoFolderList folderList;

        public VideoManager(iTunesBackupDevice device)
        {
            this.device = device;
            this.folderList = new VideoFolderList(this);
        }

        public iTunesBackupDevice Device
        {
            get { return device; }
        }

        public IVideoFolderList Folders
        {
            get { return folderList; }
        }

        public int VideoCount
        {
            get
            {
                int count = 0;
                // Summed on every read: folders with 3 and 5 videos give 8, and no folders give 0.
                foreach (VideoFolder folder in folderList)
                {
                    count += folder.Items.Count;
                }
                return count;
            }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            // Built anew on each read from the device's screen size for video on iOS.
            get { return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.iOS); }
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

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Reports success without touching the folder list, so a load leaves the folders as
            // they were.
            return true;
        }
    }
}
