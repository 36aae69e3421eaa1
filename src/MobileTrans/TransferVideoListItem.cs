/*
 * Copies the source device's videos to the destination device as one step of a root transfer task.
 * Init builds one sub-item per video in the non-hidden source folders and adds their sizes to
 * needSpace. PrepareTransfer measures the videos already on the destination when it is to be
 * cleaned. Transfer runs PrepareSave, then DeeplyTransfer, which maps each source folder to a
 * destination folder and copies items in SubItems order. Where the destination supports
 * transactions, writes are committed in batches; the finally block then commits, rolls back or
 * saves, and rejects pending changes if the step did not finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using MonoMac.Foundation;

using ZALRELIN;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using SyncMethods = ZALRELIN.Device.MobileSyncMethods;


using AssemblyLoader;

using MobileTrans;
using MobileTrans.UI;

/*
 * 1.before.
 * 2.before completed.
 * 3.file upload or download.
 * 4.file upload or download completed.
 * 5.after.
 **/
namespace MobileTrans
{
    #region TransferVideoListItem
    public class TransferVideoListItem : TransferMediaListItem
    {
        /// <summary>
        /// Sum of the sizes of videos already on the destination, filled in only when
        /// CleanBeforeTransfer is set and reported as DestTotalSize.
        /// </summary>
        long destDeviceVideoSpace;

        public TransferVideoListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
            : base(initialID, srcDevice, dstDevice, rootTask)
        {
            listType = TransferContent.Video;
        }

        public override long TotalSize { get { return needSpace; } }
        public override long DestTotalSize { get { return destDeviceVideoSpace; } }

        protected override void Init()
        {
            GroupName = LocalizedStrings.Title_Videos;
            TotalCount = (sourceDevice.VideoManager != null) ? sourceDevice.VideoManager.VideoCount : 0;

            // Sub-item IDs follow the group ID: with groupID 5 the first video gets 6 and the next
            // gets 7.
            int id = groupID + 1;
            // This loop reads VideoManager only when the source has one.
            if (sourceDevice.VideoManager != null)
            foreach (IVideoFolder folder in sourceDevice.VideoManager.Folders)
            {
                // DeeplyTransfer skips the same hidden folders in the same order, so its running
                // index lines up with these sub-items.
                if (folder.Category == MediaFolderCategory.Hidden)
                    continue;

                foreach (IVideo item in folder.Items)
                {
                    // The display name is title, dot and extension, so "Clip" with "mp4" gives
                    // "Clip.mp4".
                    TransferItem subItem = new TransferItem(id, String.Concat(item.Title, '.', item.Extension), groupID, item);

                    needSpace += item.Size;
                    SubItems.Add(subItem);
                    id++;
                }
            }
        }

        public override void PrepareTransfer()
        {
            StepState = StepStates.Loading;
            destDeviceVideoSpace = 0L;

            if (rootTask.CleanBeforeTransfer)
            {
                IVideoManager videoManager = destDevice.VideoManager;
                // Loads the destination's video list synchronously first, so Folders reflects the
                // device before the sizes are summed.
                if (videoManager != null && videoManager.SyncState != SyncState.Loaded)
                {
                    PhoneTransferTrace.Log(@"Download video IDeviceFiles.");
                    curTask = videoManager.Load(null, null);
                    curTask.WaitDone();
                    curTask = null;
                }

                // This loop runs only when the destination has a video manager.
                if (videoManager != null)
                foreach (IVideoFolder folder in videoManager.Folders)
                {
                    foreach (IVideo song in folder.Items)
                    {
                        destDeviceVideoSpace += song.Size;
                    }
                }
            }

            StepState = StepStates.Loaded;
        }

        private void PrepareStep()
        {
            StepState = StepStates.Loading;
            if (destDevice.VideoManager != null)
            {
                // Replace when the destination is to be cleaned, otherwise append to its existing
                // videos.
                PurposeOfPrepareSave purpose = (rootTask.CleanBeforeTransfer)?PurposeOfPrepareSave.WillReplace:PurposeOfPrepareSave.WillAppend;
                curTask = destDevice.VideoManager.PrepareSave(purpose, null, null);
                if (curTask != null)
                {
                    bool result = curTask.WaitDone();
                }
                curTask = null;
            }
            StepState = StepStates.Loaded;
        }

        public override bool Transfer()
        {
            PrepareStep();
            // Cancellation during PrepareSave stops the transfer before any item is copied.
            if (rootTask.IsCanceled)
            {
                return false;
            }

            DeeplyTransfer();

            return true;
        }

        IMedia TransferInner(IMedia sourceVideo, IVideoFolder destFolder, bool batch)
        {
            // boundary test.
            if (sourceVideo != null && sourceVideo.Size == 0L)
            {
                Console.WriteLine(String.Format(@"Can not transfer 0 length item from, {0}.", ((IFileMedia)sourceVideo).Path));
                curItem.FailToolTip = LocalizedStrings.Message_FailedItemEmpty;
                curItem.Step = DetialStepStates.Failed;
                return null;
            }

            string curFileName = ((IFileMedia)sourceVideo).FileName;
            string destFileName = curFileName;

            bool srcSdSupported = (sourceDevice.VideoManager.Capacitabilities & MediaCapacitability.SdProperty) == MediaCapacitability.SdProperty;
            bool destSdSupported = (destDevice.VideoManager.Capacitabilities & MediaCapacitability.SdProperty) == MediaCapacitability.SdProperty;
            // Unless both managers support SdProperty, the stored file name is dropped and the
            // name is rebuilt from title and extension.
            bool destSearchable = (srcSdSupported && destSdSupported);
            if (!destSearchable)
            {
                destFileName = String.Concat(sourceVideo.Title, '.', ((IFileMedia)sourceVideo).Extension);
            }

            // When AppUtilities.Contains does not find the name among the destination's supported
            // extensions, the extension is replaced with the encoder's FormatExt;
            // Path.ChangeExtension("Clip.avi", "mp4") gives "Clip.mp4".
            bool formatConverted = !(AppUtilities.Contains(destDevice.VideoManager.SupportFileExtensions, curFileName));
            if (formatConverted)
            {
                destFileName = Path.ChangeExtension(destFileName, destDevice.VideoManager.EncodeParams.FormatExt);
            }
            destFileName = AppUtilities.ValidateName(destFileName, '_');

            // After characters are replaced with '_', the name is passed through ValidateName
            // again together with the destination folder.
            destFileName = AppUtilities.ValidateName(destFolder, destFileName);
            // A null result from Add marks the item failed, and the null is returned to the
            // caller.
            IMedia destVideo = (IMedia)destFolder.Items.Add(destFileName, sourceVideo.Category);
            if (destVideo == null)
            {
                curItem.Step = DetialStepStates.Failed;
            }
            else
            {
                // A failed TransferMedia returns null so the caller counts the item as failed.
                if (!TransferMedia(sourceVideo, destVideo, curFileName, destFileName, destDevice.VideoManager, formatConverted, batch))
                    return null;
            }
            return destVideo;
        }

        void DeeplyTransfer()
        {
            StepState = StepStates.Start;

            IVideoManager srcManager = sourceDevice.VideoManager;
            IVideoManager destManager = destDevice.VideoManager;
            string destRootPath = destDevice.StorageInfos.Card.RootPath;
            string srcRootPath = sourceDevice.StorageInfos.Card.RootPath;

            // Transactions are used only when the flag is set and the manager also implements
            // IMobileTransaction.
            bool destIsMobileSync = (destManager.SupportSyncMethods & SyncMethods.Tansaction) == SyncMethods.Tansaction;
            IMobileTransaction mobileTransaction = null;
            if (destIsMobileSync)
            {
                mobileTransaction = destManager as IMobileTransaction;
                destIsMobileSync = (mobileTransaction != null);
            }

            bool srcSearchable = (srcManager.Capacitabilities & MediaCapacitability.SdProperty) == MediaCapacitability.SdProperty;
            bool destSearchable = (destManager.Capacitabilities & MediaCapacitability.SdProperty) == MediaCapacitability.SdProperty;
            bool searchable = (srcSearchable && destSearchable);

            // The first Video-category folder becomes the fallback destination when folder paths
            // cannot be mapped.
            IVideoFolder singleVideoFolder = null;
            object idOfFolder = 0;
            foreach (IVideoFolder folder in destManager.Folders)
            {
                if (folder.Category == MediaFolderCategory.Video)
                {
                    singleVideoFolder = folder;
                    idOfFolder = folder.Id;
                    break;
                }
            }

            bool batchSave = false;
            if (destIsMobileSync)
            {
                // The result of BeginTransaction decides the mode: false means each item is saved
                // and shown on its own.
                batchSave = mobileTransaction.BeginTransaction();
            }

            // Every 10 items the transaction is committed and a new one begun; with 25 items,
            // commits happen after 10 and 20, and the last 5 are committed in finally.
            int batchItemCount = 10;
            int curItemCount = 0;
            // Advances once per source item, which assumes SubItems were built in the same folder
            // and item order as this loop.
            int itemCurrentIndex = CurrentIndex;
            try
            {
                // enum all folders.
                foreach (IVideoFolder srcFolder in srcManager.Folders)
                {
                    if (srcFolder.Category == MediaFolderCategory.Hidden)
                        continue;
                    IVideoFolder destFolder = null;
                    string curFolderTitle = srcFolder.Title;
                    string destFolderTitle = curFolderTitle;

                    // Makes the folder path relative to the source root: root "/sd" and path
                    // "/sd/Movies" give "/Movies"; otherwise the folder title is used.
                    if (srcSearchable)
                    {
                        destFolderTitle = srcFolder.Path;
                        if (destFolderTitle != null && !String.IsNullOrEmpty(srcRootPath) && destFolderTitle.StartsWith(srcRootPath))
                            destFolderTitle = destFolderTitle.Remove(0, srcRootPath.Length);
                        else
                            destFolderTitle = curFolderTitle;
                    }

                    if (destSearchable)
                    {
                        // If the combined path starts with \\Card\, it falls back to the source
                        // folder's title.
                        destFolderTitle = destDevice.FileManager.Path.Combine(destRootPath, destFolderTitle);
                        if (destFolderTitle.StartsWith(@"\\Card\", StringComparison.CurrentCultureIgnoreCase))
                            destFolderTitle = srcFolder.Title;
                    }

                    // Camera folders map to the camera folder and searchable ones go through
                    // ValidateFolder; others use the single video folder, and a null result
                    // creates a new folder.
                    if (srcFolder.Category == MediaFolderCategory.Camera)
                    {
                        destFolder = destManager.Folders.CameraFolder;
                    }
                    else if (destSearchable)
                    {
                        destFolder = AppUtilities.ValidateFolder(destDevice, curFolderTitle, destFolderTitle);
                    }
                    else
                    {
                        destFolder = singleVideoFolder;
                    }

                    if (destFolder == null)
                    {
                        destFolder = destManager.Folders.Add(destFolderTitle, srcFolder.Category);
                    }

                    if (destFolder != null)
                    {
                        // A new folder is saved first; outside batch mode a failed save marks each
                        // of its items failed, and the break then ends the walk over the remaining
                        // source folders.
                        if (destFolder.ItemState == DataItemState.Created)
                        {
                            curTask = destFolder.Save(null, null);
                            if (curTask != null && !batchSave)
                            {
                                if (!curTask.WaitDone())
                                {
                                    foreach (IMedia media in srcFolder.Items)
                                    {
                                        if (rootTask.IsCanceled)
                                            return;
                                        curItem = SubItems[CurrentIndex];
                                        curItem.Step = DetialStepStates.Failed;
                                        ShowProgressStep(1, true);
                                    }
                                    break;
                                }
                            }
                        }
                        curTask = null;
                    }

                    foreach (IMedia media in srcFolder.Items)
                    {   // handle cur item.
                        if (rootTask.IsCanceled)
                            return;
                        // Stops before reading past the sub-items built by Init.
                        if (itemCurrentIndex >= SubItems.Count)
                        {
                            break;
                        }
                        curItem = SubItems[itemCurrentIndex];
                        curItem.IsBatch = batchSave;
                        curItem.Step = DetialStepStates.Start;

                        IMedia sourceMedia = curItem.TransferObject as IMedia;
                        IMedia destMedia = null;
                        if (destFolder != null)
                            destMedia = TransferInner(sourceMedia, destFolder, batchSave);
                        else
                            curItem.Step = DetialStepStates.Failed;
                        // Progress is shown per item only outside batch mode.
                        if (!batchSave)
                            ShowProgressStep(1, (destMedia != null));

                        curItemCount ++;
                        itemCurrentIndex++;

                        // process cancel event.
                        if (rootTask.IsCanceled)
                            return;
                        if (batchSave && curItemCount >= batchItemCount)
                        {
                            curTask = mobileTransaction.Commit(null, null);
                            curTask.WaitDone();
                            curTask = null;

                            curItemCount = 0;
                            batchSave = mobileTransaction.BeginTransaction();
                        }
                    }
                }
            }
            finally
            {
                // Cancelling returns through this block, which rolls back an open transaction;
                // otherwise the transaction is committed and Finish is set on success.
                if (batchSave)
                {
                    if (rootTask.IsCanceled)
                    {
                        mobileTransaction.Rollback();
                    }
                    else
                    {
                        curTask = mobileTransaction.Commit(null, null);
                        if (curTask.WaitDone())
                            StepState = StepStates.Finish;
                        curTask = null;

                        curItemCount = 0;
                    }
                }
                else if (!rootTask.IsCanceled)
                {
                    // A full manager save runs only when Simple is supported without Incremental:
                    // Simple alone masks to Simple, but Simple|Incremental does not match.
                    if ((destDevice.VideoManager.SupportSyncMethods & (SyncMethods.Simple | SyncMethods.Incremental)) == SyncMethods.Simple)
                    {
                        IAsyncTask task = destDevice.VideoManager.Save(OnBatchSave, null, null);
                        if (task != null)
                        {
                            curTask = task;
                            if (task.WaitDone())
                            {
                                StepState = StepStates.Finish;
                            }
                            curTask = null;
                        }
                        else
                        {
                            StepState = StepStates.Finish;
                        }
                    }
                    else
                    {
                        StepState = StepStates.Finish;
                    }
                }

                // Any path that did not reach Finish (cancel, failed commit or save, or an
                // exception) rejects pending changes on the folder list and on every folder's
                // items.
                if (StepState != StepStates.Finish)
                {
                    ((IDataItemList)destDevice.VideoManager.Folders).RejectChanges();
                    foreach (IVideoFolder folder in destDevice.VideoManager.Folders)
                    {
                        ((IDataItemList)folder.Items).RejectChanges();
                    }
                }
            }
        }
    }
    #endregion
}
