/*
 * VideoManager exposes a BlackBerry 10 device's videos through a read-only sync. OnLoad clears the
 * folder list, asks the device's MVPHelper for video paths and places every path with a supported
 * extension into one Camera folder. That folder is created from the first path returned. The same
 * extension list drives both the load filter and SupportFileExtensions. VideoCount, Folders and
 * SupportSyncMethods report what the most recent load produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    internal class VideoManager : ReadSync, IVideoManager
    {
        #region Constructor and Field

        private BlackBerry10Device device;

        private VideoFolderList folderList;

        /// <summary>
        /// Entries are lowercase and include the leading dot, matching the lowercased
        /// Path.GetExtension result used in OnLoad.
        /// </summary>
        private List<string> supportExtensionList;

        public VideoManager(BlackBerry10Device device)
        {
            this.device = device;
            this.folderList = new VideoFolderList(this);
            this.supportExtensionList = new List<string>();
            this.supportExtensionList.AddRange(new string[] { ".mp4", ".m4v", ".3gp", ".mpeg", ".mpg", ".dat", ".avi", ".mov", ".asf", ".wmv", ".vob", ".mkv", ".flv" });
        }

        #endregion

        #region IVideoManager Members

        public virtual IVideoFolderList Folders
        {
            get { return this.folderList; }
        }

        /// <summary>
        /// Sums item counts across all folders; after OnLoad there is at most one folder, so this
        /// equals the number of videos that passed the filter.
        /// </summary>
        public virtual int VideoCount
        {
            get
            {
                int result = 0;
                foreach (VideoFolder folder in this.folderList)
                {
                    result += folder.Items.Count;
                }
                return result;
            }
        }

        #endregion

        #region IVideoManager Members


        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        public BlackBerry10Device Device
        {
            get { return this.device; }
        }

        #region IMobileListSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read; }
        }

        #endregion

        #region IMobileWriteSync Members

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        #region IVideoManager Members


        public string[] SupportFileExtensions
        {
            // ToArray returns a new array, so callers cannot change the list that OnLoad filters
            // with.
            get { return this.supportExtensionList.ToArray(); }
        }

        #endregion

        #region IVideoManager Members

        public IEncodeParams EncodeParams
        {
            // Rebuilt on every access from the device's current screen size rather than cached.
            get { return EPEncodeParams.Build(this.device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.BlackBerry); }
        }

        #endregion

        #region IMediaCapacitability Members

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Duration | MediaCapacitability.AddFromPC | MediaCapacitability.ToPC | MediaCapacitability.Delete | MediaCapacitability.CanSetThumbnail; }
        }

        #endregion

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clearing first keeps a reload from adding a second folder, although the folder id
            // counter keeps rising.
            this.folderList.Clear();
            string[] videos = this.device.MVPHelper.GetVideos().ToArray();
            if (videos.Length > 0)
            {
                VideoFolder folder = null;
                int videoId = 0;
                foreach (string image in videos)
                {
                    // The folder is created from the first path even if that file is later skipped
                    // for its extension, and videos from other directories join the same folder.
                    // For example, "a/x.mp4" and "b/y.avi" both go into one Camera folder as ids 1
                    // and 2.
                    if (folder == null)
                    {
                        folder = (VideoFolder)this.folderList.Add(Path.GetDirectoryName(image), MediaFolderCategory.Camera);
                    }
                    // "CLIP.MP4" lowers to ".mp4" and is accepted; "note.txt" is skipped and does
                    // not use up an id.
                    if (this.supportExtensionList.Contains(Path.GetExtension(image).ToLower()))
                    {
                        ++videoId;
                        Video video = new Video(folder, videoId, image);
                        folder.Items.Add(video);
                    }
                }
                // This runs only when at least one path came back, so folder is non-null here even
                // when no extension matched.
                folder.Items.AcceptChanges();
            }
            // Reports success even when the device returned no videos.
            return true;
        }
    }
}
