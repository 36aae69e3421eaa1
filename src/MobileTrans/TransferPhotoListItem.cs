/*
 * Copies the photos of a source phone to a destination phone as one transfer group, and rebuilds
 * photo albums as favorite folders on the destination. Init turns each source photo into a
 * sub-item and adds up their sizes. Transfer runs PrepareAll, which loads data and prepares the
 * destination for saving or clearing, and then TransferAll unless the root task was cancelled in
 * between. TransferAll walks the source folders, maps each one to a destination folder and copies
 * items one at a time, recording source-to-destination photo ids in photoIdMap for
 * TransferFavorites, which runs last. curTask holds whichever async task is being waited on and is
 * cleared after each wait; changes are committed in transactions when the destination supports
 * them, and rejected when the step does not end in Finish.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ZALRELIN.Device;
using MediaCapacitabilityType = ZALRELIN.Device.MediaCapacitability;
using MediaSyncMethods = ZALRELIN.Device.MobileSyncMethods;
using System.Drawing;
using MobileTrans.UI;
using AssemblyLoader;

namespace MobileTrans
{
    /// <summary>
    /// Sub-items are built by Init in source folder order, and TransferAll reads them back with a
    /// running index from CurrentIndex while walking the same folders, so the two enumerations must
    /// stay in the same order for curItem to match the item being copied.
    /// </summary>
    public class TransferPhotoListItem : TransferMediaListItem
    {
        /// <summary>
        /// Id of the destination CameraSync photo folder, set when TransferAll finds or creates
        /// one; passed as the folder argument whenever favorite folders or favorite items are
        /// added, and left null if no camera folder exists.
        /// </summary>
        private object destCameraFolderId;
        /// <summary>
        /// Sum of sizes of Normal-category photos already on the destination, filled only when
        /// CleanBeforeTransfer is set; PrepareTransfer resets it to 0 first.
        /// </summary>
        private long destTotalSize;
        /// <summary>
        /// Keys are source photo Ids and values are the destination IPhoto created for them;
        /// TransferFavorites looks up favorite items and album covers through it. TransferAll sets
        /// it to null when the destination lacks favorite folders, which turns recording off.
        /// </summary>
        private Dictionary<object, IPhoto> photoIdMap = new Dictionary<object, IPhoto>();

        public TransferPhotoListItem(int initialID, ZALRELIN.Device.IMobileDevice srcDevice, ZALRELIN.Device.IMobileDevice dstDevice, IRootTransferTask rootTask)
            : base(initialID, srcDevice, dstDevice, rootTask)
        {
            this.listType = TransferContent.Photo;
        }

        /// <summary>
        /// needSpace is summed by Init, e.g. three photos of 1000, 2000 and 500 bytes give 3500.
        /// </summary>
        public override long TotalSize
        {
            get
            {
                return needSpace;
            }
        }

        public override long DestTotalSize
        {
            get
            {
                return destTotalSize;
            }
        }

        /// <summary>
        /// Sub-item ids start at groupID + 1 and rise by one per photo added, e.g. groupID 10 with
        /// three photos gives 11, 12 and 13. With no source PhotoManager it returns with TotalCount
        /// 0 and no sub-items.
        /// </summary>
        protected override void Init()
        {
            GroupName = "MobileTrans.Business.Transfers.Resource.Languages.MobileTrans.MediaUndefinedPhoto";
            TotalCount = this.sourceDevice.PhotoManager == null ? 0 : this.sourceDevice.PhotoManager.PhotoCount;
            int nTempID = groupID + 1;
            if (this.sourceDevice.PhotoManager == null)
            {
                return;
            }
            foreach (IPhotoFolder photoFolder in this.sourceDevice.PhotoManager.Folders)
            {
                foreach (IPhoto tempItem in photoFolder.Items)
                {
                    if (tempItem != null)
                    {
                        // Display name is title, a dot and extension, e.g. "IMG_1" and "jpg" give
                        // "IMG_1.jpg"; the TransferItem keeps the source IPhoto itself.
                        TransferItem item = new TransferItem(nTempID, tempItem.Title + '.' + tempItem.Extension, groupID, tempItem);
                        needSpace += tempItem.Size;
                        SubItems.Add(item);
                        ++nTempID;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when cancellation is seen between preparation and copying; a cancel
        /// during TransferAll still returns true and is reported through StepState and the items'
        /// Step values.
        /// </summary>
        public override bool Transfer()
        {
            this.PrepareAll();
            if (rootTask.IsCanceled == true)
            {
                return false;
            }
            this.TransferAll();

            return true;
        }

        /// <summary>
        /// Measures the destination space used by existing Normal photos, but only when
        /// CleanBeforeTransfer is set; otherwise destTotalSize stays 0. The destination photo
        /// manager is loaded first if its sync is incomplete, and the load result is not checked
        /// before the folders are read.
        /// </summary>
        public override void PrepareTransfer()
        {
            this.StepState = StepStates.Loading;
            this.destTotalSize = 0;
            if (rootTask.CleanBeforeTransfer)
            {
                var dstPhotoMgr = this.destDevice.PhotoManager;
                if (dstPhotoMgr.SyncState != SyncState.Complete)
                {
                    PhoneTransferTrace.Log("destDevice.PhotoManager is not complete when init count");
                    // The load is held in curTask while it is waited on, and curTask is cleared as
                    // soon as the wait returns.
                    this.curTask = dstPhotoMgr.Load(null, "MobileTrans.Business.ERROR.Resource.Languages.MobileTrans.ERROR.GetPhotoData");
                    var bReturn = this.curTask.WaitDone();
                    this.curTask = null;
                }
                foreach (IPhotoFolder photoFolder in dstPhotoMgr.Folders)
                {
                    foreach (IPhoto tempItem in photoFolder.Items)
                    {
                        // Photos of any other category are left out of destTotalSize.
                        if (tempItem.Category == MediaCategoryType.Normal)
                        {
                            destTotalSize += (long)tempItem.Size;
                        }
                    }
                }
            }

            this.StepState = StepStates.Loaded;
        }

        /// <summary>
        /// Order matters: PrepareTransfer runs first, then the source favorite folders are loaded
        /// if they exist and are incomplete, then the destination is asked to prepare for saving.
        /// If cancelled at the end, it returns with StepState still Loading instead of Loaded.
        /// </summary>
        private void PrepareAll()
        {
            this.PrepareTransfer();

            StepState = StepStates.Loading;


            IPhotoManager tempSourcePhotoManager = this.sourceDevice.PhotoManager;
            if (tempSourcePhotoManager.FavoriteFolders != null)
            {
                if (tempSourcePhotoManager.FavoriteFolders.SyncState != SyncState.Complete)
                {
                    PhoneTransferTrace.Log("destDevice.PhotoManager is not complete when init count");
                    curTask = tempSourcePhotoManager.FavoriteFolders.Load(null, null);
                    var taskRlst = curTask.WaitDone();
                    curTask = null;
                }
            }
            if (destDevice.PhotoManager != null)
            {
                PurposeOfPrepareSave purpose;
                if (rootTask.CleanBeforeTransfer == true)
                {
                    // Both flags go in one PrepareSave call when cleaning; without cleaning only
                    // Save is requested.
                    purpose = PurposeOfPrepareSave.Save | PurposeOfPrepareSave.Clear;// 说明：发现如果清空时不调用保存前准备Save函数会不成功。
                }
                else
                {
                    purpose = PurposeOfPrepareSave.Save;
                }
                curTask = destDevice.PhotoManager.PrepareSave(purpose, null, "MobileTrans.Business.ERROR.Resource.Languages.MobileTrans.ERROR.GetPhotoData");
                // PrepareSave may return null, in which case there is nothing to wait on.
                if (curTask != null)
                {
                    var taskReturn = curTask.WaitDone();
                }
                curTask = null;
            }

            if (rootTask.IsCanceled == true)
            {
                return;
            }

            StepState = StepStates.Loaded;
        }

        /// <summary>
        /// Finds an existing destination album matching a source album: same SubClass and titles
        /// equal ignoring case, first match wins. Returns null when the list is null or nothing
        /// matches, which makes the caller create a new album.
        /// </summary>
        static private IFavoriteFolder GetFavoriteFolder(IFavoriteFolders SrcFavFolders, IFavoriteFolder favoriteFolder)
        {
            if (SrcFavFolders != null)
            {
                foreach (IFavoriteFolder folder in SrcFavFolders)
                {
                    if (folder.SubClass == favoriteFolder.SubClass)
                    {
                        if (string.Compare(folder.Title, favoriteFolder.Title, true) == 0)
                        {
                            return folder;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by title alone, ignoring case and any SubClass, so a photo folder "Trips" reuses
        /// an existing favorite folder "trips" of any subclass.
        /// </summary>
        static private IFavoriteFolder GetFavoriteFolder(IFavoriteFolders SrcFavFolders, IPhotoFolder photoFolder)
        {
            if (SrcFavFolders != null)
            {
                foreach (IFavoriteFolder folder in SrcFavFolders)
                {
                    if (string.Compare(folder.Title, photoFolder.Title, true) == 0)
                    {
                        return folder;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first video folder with the given category, or null; the list itself is
        /// enumerated with no null check.
        /// </summary>
        static private IVideoFolder GetVideoFolder(IVideoFolderList folders, MediaFolderCategory eCategory)
        {
            foreach (IVideoFolder folder in folders)
            {
                if (folder.Category == eCategory)
                {
                    return folder;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs two passes over the source: first its favorite albums, then its photo folders
        /// treated as albums. Each photo is resolved through photoIdMap, so only photos TransferAll
        /// actually created on the destination are added; others are skipped without error. When
        /// bBatchSave is true the final Save is started but not waited on, and the open transaction
        /// is committed later in TransferAll's finally block.
        /// </summary>
        private void TransferFavorites(bool bBatchSave)
        {
            IPhotoManager sourcePhotoManager = sourceDevice.PhotoManager;
            IPhotoManager destPhotoManager = destDevice.PhotoManager;
            bool sourceSupportFavorites = sourcePhotoManager.FavoriteFolders != null;
            // True when the source photo manager reports the FullPath capability; it decides below
            // whether camera-sync folders become albums.
            bool bKeepRuleFolderName = (sourcePhotoManager.Capacitabilities & MediaCapacitabilityType.FullPath) == MediaCapacitabilityType.FullPath;
            if (sourceSupportFavorites)
            {
                foreach (IFavoriteFolder folder in sourcePhotoManager.FavoriteFolders)
                {
                    if (rootTask.IsCanceled == true)
                    {
                        return;
                    }
                    // An album with the same subclass and title is reused; otherwise a new one is
                    // added under destCameraFolderId.
                    IFavoriteFolder tempDestFavoriteFolder = GetFavoriteFolder(destPhotoManager.FavoriteFolders, folder);
                    if (tempDestFavoriteFolder == null)
                    {
                        tempDestFavoriteFolder = destPhotoManager.FavoriteFolders.Add(destCameraFolderId, folder.SubClass, folder.Title);
                        IPhoto favoritePhoto;
                        // The cover is copied only for newly created albums, and only when the
                        // cover photo was transferred: it is pointed at the destination photo's
                        // Id.
                        if (this.photoIdMap.TryGetValue(folder.CoverMediaId, out favoritePhoto))
                        {
                            tempDestFavoriteFolder.CoverMediaId = ((IObjectIdKeyDataItem)favoritePhoto).Id;
                        }
                    }
                    foreach (IFavoriteItem favorite in folder.Items)
                    {
                        if (rootTask.IsCanceled == true)
                        {
                            return;
                        }

                        IPhoto favoritePhoto;
                        if (this.photoIdMap.TryGetValue(favorite.MediaId, out favoritePhoto))
                        {
                            IFavoriteItem item = tempDestFavoriteFolder.Items.Add(destCameraFolderId, ((IObjectIdKeyDataItem)favoritePhoto).Id);
                        }
                    }
                }
            }

            foreach (IPhotoFolder photoFolder in sourcePhotoManager.Folders)
            {
                if (rootTask.IsCanceled == true)
                {
                    return;
                }
                // A folder becomes an album when the source has no favorites, keeps full paths, or
                // the folder is not CameraSync. So with favorites supported and no FullPath, the
                // CameraSync folder is skipped, since its photos already live in the destination
                // camera folder.
                if ((!sourceSupportFavorites) || (bKeepRuleFolderName) || (photoFolder.Category != MediaFolderCategory.CameraSync))
                {
                    IFavoriteFolder tempDestFavoriteFolder = GetFavoriteFolder(destPhotoManager.FavoriteFolders, photoFolder);
                    if (tempDestFavoriteFolder == null)
                    {
                        // Albums built from plain folders are created with FavoriteSubClass.All.
                        tempDestFavoriteFolder = destPhotoManager.FavoriteFolders.Add(destCameraFolderId, FavoriteSubClass.All, photoFolder.Title);
                    }
                    foreach (IPhoto photo in photoFolder.Items)
                    {
                        if (rootTask.IsCanceled == true)
                        {
                            return;
                        }
                        IPhoto favoritePhoto;
                        // Looks up by the source photo's Id, the same key TransferAll stored.
                        if (this.photoIdMap.TryGetValue(((IObjectIdKeyDataItem)photo).Id, out favoritePhoto))
                        {
                            IFavoriteItem item = tempDestFavoriteFolder.Items.Add(destCameraFolderId, ((IObjectIdKeyDataItem)favoritePhoto).Id);
                        }
                    }
                }
            }

            // Nothing is saved after a cancel; the unsaved album additions are then dropped by the
            // RejectChanges pass in TransferAll, because StepState will not be Finish.
            if (rootTask.IsCanceled == false)
            {
                this.curTask = destPhotoManager.FavoriteFolders.Save(null, null);
                if (!bBatchSave)
                {
                    var taskReturn = this.curTask.WaitDone();
                }
                this.curTask = null;
            }
        }

        /// <summary>
        /// Fails the current item with a tool tip key when the source is empty, or when the
        /// destination declares MediaExtension and the file's extension is not in its supported
        /// list. Otherwise it adds a uniquely named item to the destination folder with the source
        /// type and times and lets TransferMedia copy the content. Returns the new destination
        /// item, or null on any failure.
        /// </summary>
        private IPhoto TransferPhoto(IMedia tempItem, IPhotoFolder destFolder, bool bBatchSave)
        {
            if (tempItem != null)
            {
                if (tempItem.Size == 0)
                {
                    Console.WriteLine(string.Format("file : {0} size is 0", tempItem.Path));
                    curItem.FailToolTip = "MobileTrans.Business.ERROR.Resource.Languages.MobileTrans.ERROR.FileEmpty";
                    curItem.Step = DetialStepStates.Failed;
                    return null;
                }
            }

            string destFileName = tempItem.FileName;
            string orgndestFileName = destFileName;
            if ((destDevice.PhotoManager.Capacitabilities & MediaCapacitabilityType.MediaExtension) == MediaCapacitabilityType.MediaExtension)
            {
                if (!AppUtilities.ContainFileExtension(destDevice.PhotoManager.SupportFileExtensions, destFileName))
                {
                    Console.WriteLine(string.Format("The photo's format is not supported by destDevice: {0} ", tempItem.Path));
                    curItem.FailToolTip = "MobileTrans.Business.ERROR.Resource.Languages.MobileTrans.ERROR.PCFormatNotSupport";
                    curItem.Step = DetialStepStates.Failed;
                    return null;
                }
            }
            // The destination item is created under the unique name, while the source file name is
            // still passed to TransferMedia alongside it.
            orgndestFileName = AppUtilities.GenerateDestUniqueFileName(destFolder, orgndestFileName);
            IPhoto destItem;
            destItem = destFolder.Items.Add(orgndestFileName, tempItem.MediaType, tempItem.AddedTime, tempItem.ModifiedTime);
            if (destItem != null)
            {
                // Photos are never transcoded, so the transcode flag is false.
                TransferMedia(tempItem, destItem, destFileName, orgndestFileName, destDevice.PhotoManager, false, bBatchSave);
            }
            else
            {
                curItem.Step = DetialStepStates.Failed;
            }
            return destItem;
        }

        /// <summary>
        /// Maps every source folder to a destination folder, creating one when none fits, then
        /// copies its items in order while advancing SubItems by one per item. Cancellation marks
        /// unfinished items Cancelled and StepState Failed. The finally block always runs: it saves
        /// or commits, rolls back on cancel, and rejects pending destination changes unless
        /// StepState reached Finish.
        /// </summary>
        private void TransferAll()
        {
            StepState = StepStates.Start;

            IPhotoManager sourcePhotoManager = this.sourceDevice.PhotoManager;
            IPhotoManager destPhotoManager = this.destDevice.PhotoManager;

            string destRootPath = destDevice.StorageInfos.Card.RootPath;
            string sourceRootPath = sourceDevice.StorageInfos.Card.RootPath;

            // Batching needs both the Transaction sync method and an IMobileTransaction
            // implementation on the destination photo manager.
            bool bBatchSupported = (destPhotoManager.SupportSyncMethods & MediaSyncMethods.Transaction) == MediaSyncMethods.Transaction;//批量保存
            IMobileTransaction transaction = null;
            if (bBatchSupported)
            {
                transaction = destPhotoManager as IMobileTransaction;
                bBatchSupported = transaction != null;
            }

            // Source and destination FullPath flags control how folder names are built;
            // CameraSubFolder controls where camera-roll photos and videos go.
            bool bKeepRuleFolderName = (sourcePhotoManager.Capacitabilities & MediaCapacitabilityType.FullPath) == MediaCapacitabilityType.FullPath;
            bool bDestKeepRuleFolderName = (destPhotoManager.Capacitabilities & MediaCapacitabilityType.FullPath) == MediaCapacitabilityType.FullPath;
            bool bUpdateSubFolder = (destPhotoManager.Capacitabilities & MediaCapacitabilityType.CameraSubFolder) == MediaCapacitabilityType.CameraSubFolder;
            bool bDestSupportFavorites = (destPhotoManager.Capacitabilities & MediaCapacitabilityType.FavoriteFolder) == MediaCapacitabilityType.FavoriteFolder;
            if (!bDestSupportFavorites)
            {
                // Without favorite folder support on the destination, id recording and
                // TransferFavorites are both skipped.
                this.photoIdMap = null;
            }
            // 找到目的手机照片的相机文件夹，如果有的话。
            IPhotoFolder destCameraFolder = null;
            // Uses the first CameraSync folder on the destination, if any, as the default target
            // and as the favorites folder id.
            foreach (IPhotoFolder photoFolder in destPhotoManager.Folders)
            {
                if (photoFolder.Category == MediaFolderCategory.CameraSync)
                {
                    destCameraFolder = photoFolder;
                    destCameraFolderId = photoFolder.Id;
                    break;
                }
            }

            // True while a transaction is open; it suppresses per-folder saves and per-item
            // progress, marks items as batch, and is passed to TransferPhoto and
            // TransferFavorites.
            bool bStrartTraction = false;
            if (bBatchSupported)
            {
                bStrartTraction = transaction.BeginTransaction();
            }

            // Counted items increase only in the image path, including videos routed there; e.g.
            // 45 images commit after 20 and 40, and the last 5 are committed in the finally block.
            int nSaveCount = 20;//目前测试得到的一个最佳批量保存数-主要是PA重启太耗时
            int nCurCount = 0;

            // Advances once per source item, including failed ones, so items stay aligned with
            // SubItems.
            int nRowIndex = this.CurrentIndex;

            bool bNeedSaveVideoManager = false;
            try
            {
                foreach (IPhotoFolder photoFolder in sourcePhotoManager.Folders)
                {
                    IPhotoFolder tempDestPhotoFolder = null;
                    string tempDestPath = photoFolder.Title;
                    string strTempPath = tempDestPath;
                    // With source FullPath, the folder path loses the source root prefix, e.g.
                    // root "/sdcard" and path "/sdcard/DCIM/Camera" give "/DCIM/Camera". A null
                    // path, or one not under the root, falls back to the folder title.
                    if (bKeepRuleFolderName)
                    {
                        strTempPath = photoFolder.Path;
                        if ((strTempPath != null) && (!string.IsNullOrEmpty(sourceRootPath)) && (strTempPath.StartsWith(sourceRootPath)))
                        {
                            strTempPath = strTempPath.Remove(0, sourceRootPath.Length);
                        }
                        else
                        {
                            strTempPath = tempDestPath;
                        }
                    }

                    // The relative path is joined to the destination root, and a result starting
                    // with "/DCIM/" (ignoring case) is replaced by the folder title.
                    if (bDestKeepRuleFolderName)
                    {
                        strTempPath = destDevice.FileManager.Path.Combine(destRootPath, strTempPath);
                        if (strTempPath.StartsWith(@"/DCIM/", StringComparison.CurrentCultureIgnoreCase))
                            strTempPath = photoFolder.Title;
                    }

                    // Camera-roll folders go to the destination camera folder when sub folders are
                    // not supported; full-path destinations search by title and path; all others
                    // use destCameraFolder, which may be null and then leads to a new folder.
                    if ((photoFolder.Category == MediaFolderCategory.CameraRoll) && (!bUpdateSubFolder))
                    {
                        tempDestPhotoFolder = destPhotoManager.Folders.CameraFolder;
                    }
                    else if (bDestKeepRuleFolderName)
                    {
                        tempDestPhotoFolder = AppUtilities.FindPhotoFolderByPath(destDevice, tempDestPath, strTempPath);
                    }
                    else
                    {
                        tempDestPhotoFolder = destCameraFolder;
                    }
                    //添加文件夹
                    if (tempDestPhotoFolder == null)
                    {
                        MediaFolderCategory categoryAdd = photoFolder.Category;
                        string nameAdd = strTempPath;

                        // A new folder gets the computed name and the source category; the first
                        // CameraSync folder created becomes the camera folder for the rest of the
                        // run.
                        tempDestPhotoFolder = destPhotoManager.Folders.Add(nameAdd, categoryAdd);
                        if ((destCameraFolder == null) && (categoryAdd == MediaFolderCategory.CameraSync))
                        {
                            destCameraFolder = tempDestPhotoFolder;
                            destCameraFolderId = tempDestPhotoFolder.Id;//记住目标手机相机文件夹ID
                        }
                    }
                    //拷贝媒体
                    if (tempDestPhotoFolder != null)
                    {
                        // Outside a transaction a newly added folder is saved at once; if that
                        // save fails the run stops as Failed, and the finally block still rejects
                        // changes.
                        if ((((IDataItem)tempDestPhotoFolder).ItemState == DataItemState.Added) && (!bStrartTraction))
                        {
                            this.curTask = tempDestPhotoFolder.Save(null, null);
                            if ((this.curTask != null) && (!this.curTask.WaitDone()))
                            {
                                StepState = StepStates.Failed;
                                return;
                            }
                        }

                        this.curTask = null;

                        foreach (IPhoto child in photoFolder.Items)
                        {
                            if (rootTask.IsCanceled == true)
                            {
                                return;
                            }
                            curItem = SubItems[nRowIndex];
                            curItem.IsBatch = bStrartTraction;
                            curItem.Step = DetialStepStates.Start;
                            switch (child.MediaType)
                            {
                                case MediaType.Unknown:
                                case MediaType.Image:
                                    {
                                        IPhoto destChild = TransferPhoto(child, tempDestPhotoFolder, bStrartTraction);//items.Add更新id值
                                        nCurCount++;
                                        if ((destChild != null) && (this.photoIdMap != null))
                                        {
                                            try
                                            {
                                                // Dictionary.Add throws on a repeated source Id; the
                                                // exception is swallowed so the first mapping is
                                                // kept.
                                                this.photoIdMap.Add(((IObjectIdKeyDataItem)child).Id, destChild);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    break;
                                case MediaType.Video:
                                    // Without camera sub folder support, videos go through the
                                    // video manager and mark it for saving; otherwise they are
                                    // handled exactly like images in the same photo folder.
                                    if (!bUpdateSubFolder)
                                    {
                                        bNeedSaveVideoManager = true;
                                        TransferVideo(child);
                                    }
                                    else
                                    {
                                        goto case MediaType.Image;
                                    }
                                    break;
                                default:
                                    curItem.Step = DetialStepStates.Failed;
                                    break;
                            }
                            // Progress is reported per item only outside a transaction; the flag
                            // tells whether the item finished.
                            if (!bStrartTraction)
                            {
                                ShowProgressStep(1, curItem.Step == DetialStepStates.Finish);
                            }


                            nRowIndex++;
                            if (rootTask.IsCanceled == true)
                            {
                                // Items already Finish or Failed keep their state; every other
                                // item is marked Cancelled.
                                foreach (TransferItem t in SubItems)
                                {
                                    if ((t.Step != DetialStepStates.Finish) && (t.Step != DetialStepStates.Failed))
                                        t.Step = DetialStepStates.Cancelled;
                                }
                                StepState = StepStates.Failed;
                                return;
                            }
                            // Once the batch count is reached, the open transaction is committed
                            // and a new one begun, whose result replaces the batch flag for the
                            // items that follow.
                            if ((bStrartTraction) && (nCurCount >= nSaveCount))
                            {
                                this.curTask = transaction.Commit(null, null);
                                this.curTask.WaitDone();
                                this.curTask = null;
                                nCurCount = 0;
                                bStrartTraction = transaction.BeginTransaction();
                            }
                        }
                    }
                }

                // Favorites run after all photos so photoIdMap is complete.
                if (bDestSupportFavorites)
                {
                    this.TransferFavorites(bStrartTraction);
                }
            }
            finally
            {
                //保存
                if ((destDevice.PhotoManager.SupportSyncMethods & MediaSyncMethods.BothSync) == MediaSyncMethods.ReadonlySync)
                {
                    // In this branch an explicit Save is run with OnBatchSave. Finish is set only
                    // if the save succeeds, no earlier failure happened and the task was not
                    // cancelled; a null save task counts as success.
                    IAsyncTask savePhotoTask = destDevice.PhotoManager.Save(OnBatchSave, null, null);
                    if (savePhotoTask != null)
                    {
                        this.curTask = savePhotoTask;
                        if (savePhotoTask.WaitDone() && (StepState != StepStates.Failed) && (rootTask.IsCanceled != true))
                        {
                            StepState = StepStates.Finish;
                        }
                        this.curTask = null;
                    }
                    else if ((StepState != StepStates.Failed) && (rootTask.IsCanceled != true))
                    {
                        StepState = StepStates.Finish;
                    }

                    // The video manager is saved only when at least one video went through
                    // TransferVideo.
                    if (bNeedSaveVideoManager)
                    {
                        savePhotoTask = destDevice.VideoManager.Save(null, null, null);
                        if (savePhotoTask != null)
                        {
                            var taskReturn = savePhotoTask.WaitDone();
                        }
                    }
                    // An open transaction is rolled back on cancel and committed otherwise, after
                    // the photo save.
                    if (bStrartTraction)
                    {
                        if (rootTask.IsCanceled == true)
                        {
                            transaction.Rollback();
                        }
                        else
                        {
                            this.curTask = transaction.Commit(null, null);
                            this.curTask.WaitDone();
                            this.curTask = null;
                            nCurCount = 0;
                        }
                    }
                }
                else
                {
                    // Here no explicit Save is run; only the transaction is committed or rolled
                    // back before Finish is decided.
                    if (bStrartTraction)
                    {
                        if (rootTask.IsCanceled == true)
                        {
                            transaction.Rollback();
                        }
                        else
                        {
                            this.curTask = transaction.Commit(null, null);
                            var taskReturn = this.curTask.WaitDone();
                            this.curTask = null;
                            nCurCount = 0;
                        }
                    }

                    if ((StepState != StepStates.Failed) && (rootTask.IsCanceled != true))
                    {
                        StepState = StepStates.Finish;
                    }
                }


                // Any outcome other than Finish asks the destination folder list, each folder's
                // items and the favorite folders to reject their pending changes.
                if (StepState != StepStates.Finish)
                {
                    ((IDataItemList)destDevice.PhotoManager.Folders).RejectChanges();
                    foreach (IPhotoFolder folder in destDevice.PhotoManager.Folders)
                    {
                        ((IDataItemList)folder.Items).RejectChanges();
                    }
                    if (destDevice.PhotoManager.FavoriteFolders != null)
                    {
                        ((IDataItemList)destDevice.PhotoManager.FavoriteFolders).RejectChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the destination has no video manager. The target folder is the first
        /// CameraSync video folder, or a new CameraRoll folder, when CameraSubFolder is supported;
        /// otherwise the destination camera folder, or a new CameraRoll folder at a fixed DCIM path
        /// under the card root.
        /// </summary>
        private void TransferVideo(IMedia tempItem)
        {
            //无视频文件夹则返回
            if (null == destDevice.VideoManager)
            {
                return;
            }

            // The video manager is loaded before its folders are read; the load result is not
            // checked.
            if (destDevice.VideoManager.SyncState != SyncState.Complete)
            {
                this.curTask = destDevice.VideoManager.Load(null, null);
                bool bQuery = this.curTask.WaitDone();
                this.curTask = null;
            }

            IVideoFolder videoFolder;
            if ((destDevice.VideoManager.Capacitabilities & MediaCapacitabilityType.CameraSubFolder) == MediaCapacitabilityType.CameraSubFolder)
            {
                videoFolder = GetVideoFolder(destDevice.VideoManager.Folders, MediaFolderCategory.CameraSync);
                if (videoFolder == null)
                {
                    MediaFolderCategory MediaFolderCategory = MediaFolderCategory.CameraRoll;
                    videoFolder = destDevice.VideoManager.Folders.Add("MobileTrans.Business.Transfers.Resource.Languages.MobileTrans.FolderCameraRoll", MediaFolderCategory);
                }
            }
            else
            {
                videoFolder = destDevice.VideoManager.Folders.CameraFolder;
                if (videoFolder == null)
                {
                    string cameraPath = destDevice.FileManager.Path.Combine(destDevice.StorageInfos.Card.RootPath, @"/DCIM/100APPLE");
                    MediaFolderCategory MediaFolderCategory = MediaFolderCategory.CameraRoll;
                    videoFolder = destDevice.VideoManager.Folders.Add(cameraPath, MediaFolderCategory);
                }
            }

            if (videoFolder != null)
            {
                // Always passes false for batch saving, so videos are not part of the transaction
                // batch.
                IMedia destItem = TransferVideo2(tempItem, videoFolder, false);
            }
        }

        /// <summary>
        /// Fails the current item when the source is empty. The destination name keeps the full
        /// file name only when both sides support FullPath; otherwise it is title plus extension.
        /// An unsupported extension is swapped for the encoder's format, e.g. "clip.avi" with
        /// FormatExt "mp4" gives "clip.mp4", and the copy is then transcoded. The name is then
        /// cleaned with '_' and made unique in the folder.
        /// </summary>
        private IMedia TransferVideo2(IMedia tempItem, IVideoFolder destFolder, bool bBatchSave)
        {
            if (tempItem != null)
            {
                if (tempItem.Size == 0)
                {
                    Console.WriteLine(string.Format("file : {0} size is 0", tempItem.Path));
                    curItem.FailToolTip = "MobileTrans.Business.ERROR.Resource.Languages.MobileTrans.ERROR.FileEmpty";
                    curItem.Step = DetialStepStates.Failed;
                    return null;
                }
            }

            if (destDevice.VideoManager != null && destDevice.VideoManager.SyncState != SyncState.Complete)
            {
                PhoneTransferTrace.Log("destDevice.VideoManager is not complete when transfer video");
                curTask = destDevice.VideoManager.Load(null, null);
                bool bQuery = curTask.WaitDone();
                curTask = null;
            }
            string destFileName = tempItem.FileName;
            string orgndestFileName = destFileName;
            bool bDestSupportFullPath = (destDevice.VideoManager.Capacitabilities & MediaCapacitabilityType.FullPath) == MediaCapacitabilityType.FullPath;
            bool bSourceSupportFullPath = (sourceDevice.VideoManager.Capacitabilities & MediaCapacitabilityType.FullPath) == MediaCapacitabilityType.FullPath;
            bool bTransferFullPath = bSourceSupportFullPath && bDestSupportFullPath;
            if (!bTransferFullPath)
            {
                destFileName = tempItem.Title + '.' + tempItem.Extension;
            }

            // Transcoding is decided from the destination's supported extension list alone.
            bool bNeedTranscode = !AppUtilities.ContainFileExtension(destDevice.VideoManager.SupportFileExtensions, destFileName);
            if (bNeedTranscode)
            {
                orgndestFileName = Path.ChangeExtension(destFileName, destDevice.VideoManager.EncodeParams.FormatExt);
            }

            orgndestFileName = AppUtilities.GetValidMediaFilename(orgndestFileName, '_');

            orgndestFileName = AppUtilities.GenerateDestUniqueVideoFileName(destFolder, orgndestFileName);

            IMedia destItem = destFolder.Items.Add(orgndestFileName, tempItem.Category);
            if (destItem != null)
            {
                // The pre-transcode name and the final name are both passed, so TransferMedia sees
                // the original extension as well as the target one.
                TransferMedia(tempItem, destItem, destFileName, orgndestFileName, destDevice.VideoManager, bNeedTranscode, bBatchSave);
            }
            else
            {
                curItem.Step = DetialStepStates.Failed;
            }
            return destItem;
        }
    }
}
