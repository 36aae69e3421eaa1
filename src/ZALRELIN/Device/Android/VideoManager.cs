/*
 * Keeps the device's videos grouped into folders and syncs them with the device. Load pages
 * through the video list with MediaOperator, and OnLoadMovies rebuilds the folders from each page.
 * Folders are matched by id or by directory path, or else created; smart-album videos from the
 * previous list are set aside and reused. On the last page, empty folders are pruned and a movies
 * folder is ensured. Save gathers every changed video into one MultiIQQueryTask, and PrepareSave
 * chooses between doing nothing, reloading and clearing the device.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class VideoManager
        : IVideoManager
        , IMobileListSync
        , IMobileSync
        , IMobileReadSync
        , IMobileWriteSync
        , IMobilePrepareSaveSync
        , IMediaCapacitability
    {
        private AndroidDevice device;
        private VideoFolderList folderList;

        private SyncState syncState;

        /// <summary>
        /// Holds smart-album videos across the pages of one load, keyed by lowercased path, so a
        /// reload refreshes the same objects instead of creating new ones. It is emptied on the
        /// first page and again on the last.
        /// </summary>
        private Dictionary<String, Video> smartMovies = new Dictionary<string, Video>();

        public VideoManager(AndroidDevice device)
        {
            this.device = device;
            this.folderList = new VideoFolderList(this);
        }

        /// <summary>
        /// Array returned by SupportFileExtensions. It includes audio extensions as well as video
        /// ones.
        /// </summary>
        private static String[] supportFileExtensions = 
            new String[] 
            {
                "mp4",
                "3gp",
                "m4v",
                "mp3",
                "aac",
                "ogg",
                "m4a",
                "flac",
                "wav",
            };
        #region IMobileSync 成员

        /// <summary>
        /// Marks Unknown and empties the folder list, so a later PrepareSave with MatchItem loads
        /// again.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.Unknown;
            this.folderList.ListClear();
        }

        public ZALRELIN.Device.IAsyncTask Load(ZALRELIN.Device.SyncCompletedHandler callback, object userState)
        {
            // Loads in pages of 20 with no per-page callback.
            return this.Load(20, null, callback, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageComplated, SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Loading;
            return MediaOperator.LoadMovies(
                device.Session,
               pageSize,
               new IQResponseEventHandler(this.OnLoadMovies),
               pageComplated,
               callback,
               userState);
        }

        public ZALRELIN.Device.IAsyncTask Save(ZALRELIN.Device.SyncCompletedHandler callback, object userState)
        {
            return this.Save(callback, null, userState);
        }

        /// <summary>
        /// Marks Saveing, then adds one save task per changed video across all folders and starts
        /// them together. OnSaveMovies sets Loaded only when the combined result is Success;
        /// otherwise the state stays Saveing.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            this.syncState = SyncState.Saveing;

            MultiIQQueryTask task = new MultiIQQueryTask(device.Session,
                this.OnSaveMovies,
                allCompleted,
                userState);

            foreach (VideoFolder folder in folderList)
            {
                foreach (Video pt in folder.Items.GetChanges())
                {
                    task.Add(pt.GetSaveTask(itemCompleted, userState));
                }
            }

            task.Start();

            return task;
        }

        private void OnSaveMovies(Object sender, SyncCompletedEventArgs args)
        {
            if (args.Result == SyncResult.Success)
            {
                this.syncState = SyncState.Loaded;
            }
        }

        private void OnLoadMovies(object sender, IQResponseEventArgs args)
        {
            if (args.State == IQResponseType.response)
            {
                VideoResponse result = args.GetResponse<VideoResponse>();

                // This map is rebuilt for every page. On later pages it holds only folders created
                // in that page, so other folders are found by path through folderList.Find.
                Dictionary<int, VideoFolder> folders = new Dictionary<int, VideoFolder>();
                if (args.IsFirstPage)
                    smartMovies.Clear();

                // On the first page every folder keeps its place but is emptied. The loop walks
                // backwards so removals do not shift unvisited indices. Smart-album videos move
                // into smartMovies for reuse, and all other videos are dropped and rebuilt from
                // the response.
                if (args.IsFirstPage)
                {
                    foreach (VideoFolder folder in folderList)
                    {
                        if (!folders.ContainsKey(folder.Id))
                            folders.Add(folder.Id, folder);

                        for (int i = folder.Items.Count - 1; i >= 0; --i)
                        {
                            Video p = (Video)folder.Items[i];
                            folder.Items.ListRemoveAt(i);

                            if ((p.Attributes & MediaAttributes.SmartAlbum) == MediaAttributes.SmartAlbum)
                            {
                                smartMovies.Add(p.Path.ToLower(), p);
                            }
                        }
                    }
                }

                if (result.items != null)
                {

                    foreach (VideoNode node in result.items)
                    {
                        if (node.folder == null || node.folder.id == 0 || string.IsNullOrEmpty(node.path))
                            continue;

                        // Lookup order is the id map for this page, then folderList by the node's
                        // directory, then a new folder added to both the list and the map. A
                        // folder found by path is not put in the map. A path with no directory
                        // leaves folder null, so the node is dropped.
                        VideoFolder folder;
                        int folderId = node.folder.id;
                        if (!folders.TryGetValue(folderId, out folder))
                        {
                            string folderPath = AndroidUtils.GetDirectoryName(node.path);
                            if (!string.IsNullOrEmpty(folderPath)
                                && (folder = folderList.Find(folderPath)) == null)
                            {
                                folder = new VideoFolder(this,
                                    node.folder,
                                    folderPath,
                                    MediaFolderCategory.None);

                                folderList.ListAdd(folder);

                                folders.Add(folderId, folder);
                            }
                        }

                        if(folder != null)
                        {
                            // Any folder that receives a video loses its NEWADDED mark. After
                            // loading, only folders without videos can still be new-added.
                            folder.SetNewAdded(false);

                            Video p;
                            // A smart-album video with the same path, ignoring case, is refreshed
                            // from the node and marked unchanged. It stays in smartMovies and
                            // rejoins its folder on the last page. Any other node becomes a new
                            // Video in the folder.
                            if (smartMovies.TryGetValue(node.path.ToLower(), out p))
                            {
                                p.Load(node);

                                p.AcceptChanges();
                            }
                            else
                            {
                                p = new Video(folder, node);
                         
                                folder.Items.ListAdd(p);

                                p.AcceptChanges();
                            }
                        }
                    }

                    if (args.IsLastPage)
                    {
                        // The movies-directory folder is created only when it is missing and the
                        // folder list is still empty, so the list ends with at least one folder.
                        string smartFolder = device.StorageInfos.ANDROID_DIRECTORY_MOVIES;
                        VideoFolder systemFolder = folderList.Find(smartFolder);

                        if (systemFolder == null && folderList.Count == 0)
                        {
                            systemFolder = new VideoFolder(this,
                                smartFolder,
                                MediaFolderCategory.None,
                                MediaAttributes.ALLOWREAD
                                | MediaAttributes.ALLOWWRITE
                                | MediaAttributes.ALLOWINSERT
                                | MediaAttributes.ALLOWDELETE);
                            folderList.Add(systemFolder);
                        }

                        // Every kept smart-album video, refreshed or not, is added back to its own
                        // folder, and the map is then cleared for the next load.
                        foreach (Video emulate in smartMovies.Values)
                        {
                            emulate.Folder.Items.ListAdd(emulate);
                        }
                        smartMovies.Clear();

                        // Walks backwards so that RemoveAt keeps unvisited indices valid. Folders
                        // other than systemFolder are removed when they are empty and not
                        // new-added. A new-added, writable, not read-only folder sets systemFolder
                        // to null. After that, an empty, not new-added movies folder at a lower
                        // index is no longer protected and can be removed.
                        for (int i = folderList.Count - 1; i >= 0; --i)
                        {
                            VideoFolder f = (VideoFolder)folderList[i];
                            if (f != systemFolder)
                            {
                                if (!f.IsNewAdded)
                                {
                                    if (f.Items.Count == 0)
                                    {
                                        folderList.RemoveAt(i);
                                    }
                                }
                                // 当系统拥有多个文件夹，ALLOW属性指示录像可存放的文件夹
                                // 结构方式又无法表示包含子文件的文件夹，只好用该方式搜索传出的系统文件夹
                                else if (f != systemFolder
                                    && (f.Attributes & MediaAttributes.ALLOWWRITE) == MediaAttributes.ALLOWWRITE
                                    && (f.Attributes & MediaAttributes.ReadOnly) == 0)
                                {
                                    systemFolder = null; // 避免重复出现系统文件夹
                                }
                            }
                        }
                    }
                }

                // Loaded is set only after the last page, even when that page carries no items.
                if (args.IsLastPage)
                {
                    syncState = SyncState.Loaded;
                }
            }
            else
            {
                syncState = SyncState.NetError;
            }
        }


        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            // Sends one remove for all videos on the device. OnClearAll empties the local folder
            // list only on success.
            return Session.SendIQPacket(
                new IQPacket(IQPacketType.set,
                    new MediaIQQuery("video", MediaAction.remove)),
                new IQResponseEventHandler(OnClearAll),
                completed,
                userState);
        }

        private void OnClearAll(object sender, IQResponseEventArgs e)
        {
            if(e.State == IQResponseType.response)
            {
                folderList.ListClear();
                syncState = SyncState.Loaded;
            }
            else
            {
                syncState = SyncState.NetError;
            }
        }

        #endregion

        #region RT部分
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose,
            SyncCompletedHandler completed, object userState)
        {
            // Add needs no preparation and completes at once. MatchItem reloads unless the state
            // is already Loaded. Replace first removes every video on the device, and any other
            // value throws.
            switch (purpose)
            {
                case PurposeOfPrepareSave.Add:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.MatchItem:
                    if (this.SyncState == SyncState.Loaded)
                        return new DummyAsyncTask(true, completed, userState);
                    return Load(completed, userState);
                case PurposeOfPrepareSave.Replace:
                    return ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }
        #endregion

        #region IVideoManager 成员

        public AndroidDevice Device
        {
            get { return device; }
        }

        public Session Session
        {
            get { return device.Session; }
        }

        public VideoFolderList Folders
        {
            get { return folderList; }
        }

        IVideoFolderList IVideoManager.Folders
        {
	        get { return folderList; }
        }


        /// <summary>
        /// Computed on each read by summing the video count of every folder.
        /// </summary>
        public int VideoCount
        {
            get
            {
                int count = 0;
                foreach (VideoFolder record in folderList)
                    count += record.Items.Count;
                return count;
            }
        }

        #endregion
        #region IMobileSync 成员


        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        /// <summary>
        /// Delegates to the folder list's version through DataItemListInternal.
        /// </summary>
        public int SyncVersion
        {
            get { return ((DataItemListInternal)folderList).SyncVersion; }
        }

        #endregion

        #region IMediaManager 成员


        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read | MobileSyncSupports.Video; }
        }

        public String[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get { return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize,
                MediaType.Video,
                MobilePlatformID.Blackberry); }
        }

        #endregion

        #region IMediaCapacitability 成员

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Playback
                | MediaCapacitability.Record
                | MediaCapacitability.QualitativeAspectRatio; }
        }

        #endregion

    }
}
