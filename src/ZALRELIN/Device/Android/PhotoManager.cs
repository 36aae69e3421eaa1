/*
 * Coordinates photo syncing for an Android device. It owns the folder list, tracks a SyncState,
 * and exposes load, save, clear and prepare operations over the device session. Loading is paged.
 * OnLoadImages runs once per page and uses two maps kept across pages: folders by device id, and
 * photos added by the sync plan keyed by lowercased path. It rebuilds them on the first page,
 * merges each page's image nodes into folders and photos, and prunes empty folders on the last
 * page. Save batches each changed photo's save task into one multi-task whose completion sets the
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.Android
{
    internal class PhotoManager : IPhotoManager
    {
        public PhotoManager(AndroidDevice device)
        {
            this.device = device;

            folderList = new PhotoFolderList(this);
        }

        private AndroidDevice device;
        private PhotoFolderList folderList;
        private SyncState syncState = SyncState.NotLoaded;
        /// <summary>
        /// Device folder id to folder, filled from local folders with a non-zero id on the first
        /// page and extended when new folders are created from nodes.
        /// </summary>
        private Dictionary<int, PhotoFolder> folderMap = new Dictionary<int, PhotoFolder>();
        /// <summary>
        /// Photos added by the sync plan, keyed by their lowercased path, so that device paths
        /// match regardless of case.
        /// </summary>
        private Dictionary<string, Photo> photoMap = new Dictionary<string, Photo>();
        private static string[] supportFileExtensions = new string[] 
        { 
            "jpg", "jpeg", "gif", "png" 
        };

        /// <summary>
        /// Empties the folder list without going through the base list's Clear and returns to
        /// NotLoaded, so the next PrepareSave for modifying items triggers a full Load.
        /// </summary>
        internal void Reset()
        {
            syncState = SyncState.NotLoaded;
            folderList.ListClear();
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Default paging reads 50 images per page and passes no page handler.
            return Load(50, null, callback, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageComplated, SyncCompletedHandler callback, object userState)
        {
            syncState = SyncState.Syncing;
            return Protocols.MediaOperator.LoadImages(device.Session, pageSize,
                new Protocols.Packets.IQResponseEventHandler(OnLoadImages),
                pageComplated, callback, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCompleted, object userState)
        {
            // The state stays Saving unless the batch completes with Success, because OnSaveImages
            // sets Synced only on that result.
            syncState = SyncState.Saving;

            MultiIQQueryTask task = new MultiIQQueryTask(device.Session,
                new SyncCompletedHandler(OnSaveImages), allCompleted, userState);
            foreach (PhotoFolder folder in folderList)
            {
                // Each folder contributes the save task of every photo in its GetChanges result,
                // and all of them go into the single batch started below.
                foreach (Photo photo in folder.Items.GetChanges())
                {
                    task.Add(photo.GetSaveTask(itemCompleted, userState));
                }
            }
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState)
        {
            return Save(allCompleted, null, userState);
        }

        private void OnSaveImages(object sender, SyncCompletedEventArgs args)
        {
            if (args.Result == SyncResult.Success)
            {
                syncState = SyncState.Synced;
            }
        }

        private void OnLoadImages(object sender, Protocols.Packets.IQResponseEventArgs args)
        {
            if (args.State == Protocols.Packets.IQResponseType.response)
            {
                Protocols.Packets.ImageResponse response
                    = args.GetResponse<Protocols.Packets.ImageResponse>();

                // Both maps are kept across pages and rebuilt on the first page, so the matching
                // against existing folders and new pictures works on every page.
                if (response.IsFirstPage)
                {
                    // First page: the maps are rebuilt and every folder's photo list is emptied
                    // from the back, so removing an entry never shifts one not yet visited. Photos
                    // flagged as new-added are parked in photoMap. Other photos are dropped and
                    // come back only if the device reports them.
                    folderMap.Clear();
                    photoMap.Clear();
                    foreach (PhotoFolder folder in folderList)
                    {
                        if (folder.Id != 0)
                        {
                            // When two local folders share an id, the first one seen stays in the
                            // map.
                            if (!folderMap.ContainsKey(folder.Id))
                                folderMap.Add(folder.Id, folder);
                        }
                        for (int index = folder.Items.Count - 1; index >= 0; index--)
                        {
                            Photo photo = folder.Items[index] as Photo;
                            folder.Items.ListRemoveAt(index);
                            if (photo.IsNewAdded)
                            {
                                // Add throws if two parked photos have paths that differ only in
                                // case, because the key is lowercased.
                                photoMap.Add(photo.Path.ToLower(), photo);
                            }
                        }
                    }
                }

                if(response.items != null)
                {
                    foreach (Protocols.Packets.ImageNode node in response.items)
                    {
                        // Nodes without a folder, with folder id 0, or with an empty path are
                        // skipped entirely.
                        if (node.folder != null && node.folder.id != 0)
                        {
                            if (!String.IsNullOrEmpty(node.path))
                            {
                                int id = node.folder.id;
                                PhotoFolder folder;
                                if (folderMap.TryGetValue(id, out folder))
                                {
                                    // A known folder id refreshes the title inside an edit and
                                    // then accepts it. Through the Title setter, a new name also
                                    // rewrites the last part of the folder's path.
                                    folder.BeginEdit();
                                    folder.Id = id;
                                    folder.Title = node.folder.name;
                                    folder.EndEdit();
                                    folder.AcceptChanges();
                                }
                                else
                                {
                                    string directory = AndroidUtils.GetDirectoryName(node.path);
                                    if (!String.IsNullOrEmpty(directory))
                                    {
                                        // An unknown id is first matched by the image's directory.
                                        // A folder found this way is used but not put into
                                        // folderMap. Only a newly built folder is mapped under the
                                        // node's id.
                                        folder = folderList.Find(directory);
                                        if (folder == null)
                                        {
                                            folder = new PhotoFolder(this, node.folder, directory);
                                            folderList.ListAdd(folder);
                                            folder.AcceptChanges();
                                            folderMap.Add(id, folder);
                                        }
                                    }
                                }
                                if (folder != null)
                                {
                                    // 设置图片想媒体库添加，必须紧跟在创建媒体库对象的后面。
                                    folder.SetNewAdded(false);

                                    Photo photo;
                                    // 更新图片信息
                                    if (photoMap.TryGetValue(node.path.ToLower(), out photo))
                                    {
                                        // A parked photo that the device now reports only loses
                                        // its new-added flag. It stays in photoMap and is put back
                                        // into its folder by the first-page loop below.
                                        photo.ResetNewAdded();
                                    }
                                    else
                                    {
                                        photo = new Photo(folder, node);
                                        folder.Items.ListAdd(photo);
                                        photo.AcceptChanges();
                                    }
                                }
                            }
                        }
                    }

                    if (response.IsFirstPage)
                    {
                        // 向媒体库添加图片。
                        foreach (Photo photo in photoMap.Values)
                        {
                            // Puts the parked photos back into their own folders after the first
                            // page's nodes, so new-added pictures the device has not yet reported
                            // are not lost.
                            photo.Folder.Items.ListAdd(photo);
                        }
                    }

                    if (response.IsLastPage)
                    {
                        // 删除手机中没有的图片
                        PhotoFolder myPhotoFolder = null;
                        // When the device reported no folders at all, a default MyPhotos folder at
                        // the pictures directory is created with the default flags, including
                        // NewAdded, and is exempt from pruning below.
                        if (folderList.Count == 0)
                        {
                            //创建默认文件夹
                            string path = device.StorageInfos.ANDROID_DIRECTORY_PICTURES;
                            myPhotoFolder = folderList.Find(path);
                            if (myPhotoFolder == null)
                            {
                                myPhotoFolder = new PhotoFolder(this, path, MediaFolderCategory.MyPhotos);
                                folderList.Add(myPhotoFolder);
                            }
                        }
                        // Walks backwards so ListRemoveAt does not shift unvisited folders. Only
                        // folders that are empty and not new-added are dropped. This pruning runs
                        // only when the last page carries items.
                        for (int index = folderList.Count - 1; index >= 0; index--)
                        {
                            PhotoFolder folder = folderList[index] as PhotoFolder;

                            if (folder != myPhotoFolder)
                            {
                                if (!folder.IsNewAdded)
                                {
                                    if (folder.Items.Count == 0)
                                        folderList.ListRemoveAt(index);
                                }
                            }
                        }
                    }
                }
                else if (response.IsFirstPage)
                {
                    // A first page with no items still returns the parked photos to their folders.
                    foreach (Photo photo in photoMap.Values)
                    {
                        photo.Folder.Items.ListAdd(photo);
                    }
                }
                // Synced depends on the event args' IsLastPage, while the merging above uses the
                // response's flags. Any non-response page sets LoadFailed.
                if (args.IsLastPage)
                {
                    syncState = SyncState.Synced;
                }
            }
            else
            {
                syncState = SyncState.LoadFailed;
            }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            // Asks the device to remove all image media with a single set packet. The local list
            // is cleared only after a successful response.
            return Session.SendIQPacket(new Protocols.Packets.IQPacket(
                Protocols.Packets.IQPacketType.set, new Protocols.Packets.MediaIQQuery("image", Protocols.Packets.MediaAction.remove)),
                new Protocols.Packets.IQResponseEventHandler(OnClearAll), 
                completed, userState);
        }

        private void OnClearAll(object sender, Protocols.Packets.IQResponseEventArgs e)
        {
            if (e.State == Protocols.Packets.IQResponseType.response)
            {
                folderList.ListClear();
                syncState = SyncState.Synced;
            }
            else
            {
                syncState = SyncState.LoadFailed;
            }
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Deleting needs no preparation and completes at once. Modifying reloads unless the
            // state is already Synced. Replacing all clears the device first. Any other purpose
            // throws.
            switch (purpose)
            {
                case PurposeOfPrepareSave.DeletingItems:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.ModifyingItems:
                    if (this.SyncState == SyncState.Synced)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return this.Load(completed, userState);
                    }
                case PurposeOfPrepareSave.ReplacingAll:
                    return ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public void MarkNeedClearAll(bool needClearAll)
        {
        }

        public AndroidDevice Device
        {
            get { return device; }
        }

        public Protocols.Session Session
        {
            get { return device.Session; }
        }

        public Protocols.TransferCoordinator TransferCoord
        {
            get { return device.TransferCoord; }
        }

        public PhotoFolderList Folders
        {
            get { return folderList; }
        }

        public IFavoriteFolders FavoriteFolders
        {
            get { return null; }
        }

        IPhotoFolderList IPhotoManager.Folders
        {
            get { return folderList; }
        }

        public int PhotoCount
        {
            get
            {
                int count = 0;
                foreach (PhotoFolder folder in folderList)
                {
                    // Counts the photos currently held in each folder's list, including parked
                    // new-added photos once they have been put back.
                    count += folder.Items.Count;
                }
                return count;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return (MobileSyncMethods.Read | MobileSyncMethods.Write); }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return (MobileSyncSupports.Read | MobileSyncSupports.MultiFolder | MobileSyncSupports.PageRead); }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        public int SyncVersion
        {
            get { return ((DataItemListInternal)folderList).SyncVersion; }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.LoadList | MediaCapacitability.SyncFiles | MediaCapacitability.LoadThumbnail; }
        }
    }
}
