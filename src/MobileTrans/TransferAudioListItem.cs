/*
 * Copies music tracks from the source device to the destination device, along with each track's
 * playlist membership. Init builds one sub-item per source track and adds its size to the space
 * needed. PrepareTransfer loads the destination library and sums its sizes into DestTotalSize.
 * Transfer runs a prepare step and then copies each track through TransferAudio and
 * TransferMusicPlayList. When the destination manager supports transactions, copies are committed
 * in groups of 20 successful tracks. If the step never reaches Finish, for example on cancel or an
 * exception, pending track and playlist changes on the destination are rejected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device;
using MediaCapacitabilities = ZALRELIN.Device.MediaCapacitability;
using MobileTrans;
using AssemblyLoader;

namespace MobileTrans
{
    public class TransferAudioListItem : TransferMediaListItem
    {
        public TransferAudioListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
            :
            base(initialID, srcDevice, dstDevice, rootTask)
        {
            listType = UI.TransferContent.TransferItem_Media_Audio;
        }

        /// <summary>
        /// Total size of the tracks already on the destination, recomputed from zero in each
        /// PrepareTransfer call.
        /// </summary>
        long dataTotalSize = 0;

        public override long DestTotalSize
        {
            get
            {
                return dataTotalSize;
            }
        }

        protected override void Init()
        {
            this.GroupName = ResourceStringTable.ReadEncodedString(9976);
            // TotalCount counts every source entry, including null entries that the loop below
            // skips.
            TotalCount = sourceDevice.MusicManager == null ? 0 : sourceDevice.MusicManager.Musics.Count;
            if (sourceDevice.MusicManager == null)
                return;

            // Sub-item ids start just after groupID and increase by one per non-null track; for
            // example, groupID 100 gives 101, 102 and so on.
            int index = groupID + 1;

            foreach (IAudio music in sourceDevice.MusicManager.Musics)
            {
                if (music == null)
                    continue;
                // Each sub-item is labelled Title + "." + Extension and carries the source track
                // as its transfer object.
                TransferItem item = new TransferItem(index, music.Title + "." + music.Extension, groupID, music);
                needSpace += music.Size;
                SubItems.Add(item);
                index++;
            }
        }

        public override bool Transfer()
        {
            if (rootTask.IsCanceled)
                return false;
            // Transfer returns true whenever it was not canceled before starting, regardless of
            // how individual tracks ended.
            TransferMusicList();
            TransferMusics();
            return true;
        }

        public override void PrepareTransfer()
        {
            StepState = StepStates.Loading;
            this.dataTotalSize = 0;
            IMusicManager DstMusicManager = destDevice.MusicManager;
            // The destination library is loaded if needed, and the load blocks until done, before
            // its sizes are summed.
            if (DstMusicManager.SyncState != SyncState.Loaded)
            {
                PhoneTransferTrace.Log(ResourceStringTable.ReadEncodedString(9989));
                curTask = DstMusicManager.Load(null, null);
                bool b = curTask.WaitDone();
                curTask = null;
            }
            foreach (IAudio item in DstMusicManager.Musics)
            {
                dataTotalSize += item.Size;
            }
            StepState = StepStates.Loaded;
        }

        void TransferMusicList()
        {

            StepState = StepStates.Loading;
            IMusicManager DstMusicManager = destDevice.MusicManager;

            PhoneTransferTrace.Log(ResourceStringTable.ReadEncodedString(10058));
            if (rootTask.IsCanceled)
                return;
            if (destDevice.MusicManager != null)
            {
                // With CleanBeforeTransfer the destination is prepared for deletion of all tracks,
                // otherwise for adding; the call blocks until done.
                curTask = destDevice.MusicManager.PrepareSave(rootTask.CleanBeforeTransfer ? PurposeOfPrepareSave.DeleteAll : PurposeOfPrepareSave.Add, null, null);
                if (curTask != null) curTask.WaitDone();
                curTask = null;
            }

            StepState = StepStates.Loaded;
        }

        private void TransferMusics()
        {

            StepState = StepStates.Start;

            IMusicManager DstMusicManager = destDevice.MusicManager;
            // Transactions are used only when the manager both advertises Transaction support and
            // implements IMobileTransaction.
            bool batchEnabled = (DstMusicManager.SupportSyncMethods & MobileSyncMethods.Transaction) == MobileSyncMethods.Transaction;
            IMobileTransaction batchTransactionHandle = null;
            if (batchEnabled)
            {
                batchTransactionHandle = DstMusicManager as IMobileTransaction;
                batchEnabled = batchTransactionHandle != null;
            }
            bool result = false;
            if (batchEnabled)
            {
                // result records whether a transaction is open, and it is passed to each item as
                // its batch flag.
                result = batchTransactionHandle.BeginTransaction();
            }
            // Only tracks that were actually created count toward the commit threshold, so a
            // commit happens after every 20 successful copies and failed tracks do not advance it.
            int maxCommit = 20;
            int commit = 0;

            try
            {
                foreach (TransferItem item in SubItems)
                {
                    // Returning here still runs the finally block, and because the step is not
                    // Finish, pending changes are rejected.
                    if (rootTask.IsCanceled)
                        return;

                    curItem = item;
                    item.IsBatch = result;
                    item.Step = DetialStepStates.Start;
                    IPlayableMedia srcMusic = (IPlayableMedia)item.TransferObject;
                    IPlayableMedia dstMusic = TransferAudio(srcMusic, result);
                    if (dstMusic != null)
                    {
                        TransferMusicPlayList(srcMusic, dstMusic, result);
                        commit++;
                    }
                    // Per-item progress is shown here only outside a transaction.
                    if (!result)
                    {
                        ShowProgressStep(1, true);
                    }
                    if (rootTask.IsCanceled)
                        return;

                    if (result && commit >= maxCommit)
                    {
                        // The intermediate commit's result is not checked; a new transaction is
                        // opened immediately and its result again decides the batch flag.
                        curTask = batchTransactionHandle.Commit(null, null);
                        bool error = curTask.WaitDone();
                        curTask = null;

                        commit = 0;
                        result = batchTransactionHandle.BeginTransaction();
                    }
                }

                // The playlist save is always started but is waited on only when no transaction is
                // open.
                IAsyncTask task = DstMusicManager.Playlists.Save(null, null, null);
                if (task != null && !result)
                {
                    curTask = task;
                    bool error = task.WaitDone();
                    curTask = null;
                }

                // A separate manager-level Save is needed only when the manager saves in batches and
                // not item by item.
                if ((destDevice.MusicManager.SupportSyncMethods & MobileSyncMethods.All) == MobileSyncMethods.Batch)
                {
                    // Finish is set when the batch save succeeds or when Save returns no task; a
                    // failed wait leaves the step unfinished, so the finally block rejects
                    // changes.
                    task = destDevice.MusicManager.Save(OnBatchSave, null, null);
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


                    // The last open transaction is rolled back on cancel and committed otherwise.
                    if (result)
                    {
                        if (rootTask.IsCanceled)
                            batchTransactionHandle.Rollback();
                        else
                        {
                            curTask = batchTransactionHandle.Commit(null, null);
                            bool error = curTask.WaitDone();
                            curTask = null;
                            commit = 0;
                        }
                    }
                }
                else
                {
                    if (result)
                    {
                        if (rootTask.IsCanceled)
                            batchTransactionHandle.Rollback();
                        else
                        {

                            curTask = batchTransactionHandle.Commit(null, null);
                            bool error = curTask.WaitDone();
                            curTask = null;
                            commit = 0;
                        }
                    }
                    // On this path Finish is set even when a commit or earlier item failed.
                    StepState = StepStates.Finish;
                }
            }
            finally
            {
                // Changes are rejected on every exit that did not reach Finish, including an early
                // return on cancel and any exception.
                if (StepState != StepStates.Finish)
                {
                    (destDevice.MusicManager.Musics as IDataItemList).RejectChanges();
                    (destDevice.MusicManager.Playlists as IDataItemList).RejectChanges();
                }
            }
        }

        private void TransferMusicPlayList(IPlayableMedia srcMusic, IPlayableMedia dstMusic, bool batchEnabled)
        {
            IMusicManager SrcMusicManager = sourceDevice.MusicManager;
            IMusicManager DstMusicManager = destDevice.MusicManager;
            if (srcMusic == null || dstMusic == null)
                return;

            IPlaylists DstPlaylists = null;
            if (DstMusicManager != null)
            {
                DstPlaylists = DstMusicManager.Playlists;
                // Destination playlists are loaded before their titles are compared; a missing
                // destination manager ends the method.
                if (DstMusicManager.Playlists.SyncState != SyncState.Loaded)
                {
                    curTask = DstMusicManager.Playlists.Load(null, null);
                    bool error = curTask.WaitDone();
                    curTask = null;
                }
            }

            if (DstPlaylists == null)
                return;

            IPlaylists SrcPlaylists = null;
            if (SrcMusicManager.Playlists != null)
            {
                SrcPlaylists = SrcMusicManager.Playlists;
                if (SrcMusicManager.Playlists.SyncState != SyncState.Loaded)
                {
                    curTask = SrcMusicManager.Playlists.Load(null, null);
                    bool error = curTask.WaitDone();
                    curTask = null;
                }
            }

            if (SrcPlaylists == null)
                return;

            // Whether the playlist collection supports Add decides if a new playlist is saved
            // immediately.
            bool deviceSupportAddItem = (DstPlaylists.SupportSyncMethods & MobileSyncMethods.Add) == MobileSyncMethods.Add;

            foreach (IPlaylist srcPlaylist in SrcPlaylists)
            {
                IPlaylist dstPlaylist = null;
                string playlistTitle = string.Empty;

                bool isReal = true;
                if (srcPlaylist.Items != null && srcPlaylist.Items.Count > 0)
                {
                    foreach (IPlaylistItem item in srcPlaylist.Items)
                    {
                        // A track is matched to a playlist entry either by Equals on the ids or,
                        // when both ids are non-null, by comparing their string forms.
                        if (((IObjectIdKeyDataItem)srcMusic).Id.Equals(item.MediaId) || (((IObjectIdKeyDataItem)srcMusic).Id != null && item.MediaId != null && ((IObjectIdKeyDataItem)srcMusic).Id.ToString().Equals(item.MediaId.ToString())))
                        {
                            // The destination playlist is matched by title, ignoring case.
                            playlistTitle = srcPlaylist.Title;
                            foreach (IPlaylist playlist in DstPlaylists)
                            {
                                if (string.Compare(srcPlaylist.Title, playlist.Title, true) == 0)
                                {
                                    dstPlaylist = playlist;
                                    playlistTitle = srcPlaylist.Title;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // Source playlists without items are mirrored by title only; isReal stays
                    // false, so no track is added to them.
                    isReal = false;
                    playlistTitle = srcPlaylist.Title;
                    foreach (IPlaylist playlist in DstPlaylists)
                    {
                        if (string.Compare(srcPlaylist.Title, playlist.Title, true) == 0)
                        {
                            dstPlaylist = playlist;
                            break;
                        }
                    }
                }


                if (dstPlaylist == null)
                {
                    // Source playlists that have items but do not contain this track leave the
                    // title empty and are skipped.
                    if (string.IsNullOrEmpty(playlistTitle))
                        continue;
                    //call add function
                    dstPlaylist = DstPlaylists.Add(playlistTitle);
                    if (deviceSupportAddItem)
                    {
                        // A new playlist is saved at once, but the save is waited on only outside
                        // a transaction.
                        curTask = dstPlaylist.Save(null, null);
                        if (curTask != null && !batchEnabled)
                        {
                            bool error = curTask.WaitDone();
                        }
                        curTask = null;
                    }
                }
                if (dstPlaylist != null)
                {
                    if (isReal)
                    {
                        //do add action
                        dstPlaylist.Items.Add(((IObjectIdKeyDataItem)dstMusic).Id);
                    }
                }
            }
        }

        /// <summary>
        /// Scans the destination list once with case-insensitive comparison; each match replaces
        /// the name with AppUtilities.GetNoDuplicatedFileName's result, and scanning continues with
        /// the new name.
        /// </summary>
        string GetFileName(IAudioList audioList, string fileName)
        {
            string newFileName = fileName;
            if (audioList != null)
            {
                foreach (IAudio audio in audioList)
                {
                    if (string.Compare(audio.FileName, newFileName, true) == 0)
                    {
                        newFileName = AppUtilities.GetNoDuplicatedFileName(newFileName);
                    }
                }
            }
            return newFileName;
        }

        IPlayableMedia TransferAudio(IPlayableMedia srcMusic, bool batchEnabled)
        {
            IMusicManager sourceMgr = sourceDevice.MusicManager;
            IMusicManager targetMgr = destDevice.MusicManager;

            string originName = srcMusic.FileName;
            string fileName = originName;
            string extension = Path.GetExtension(srcMusic.Path);

            //如果目标不支持原格式文件名，需要使用Title+源格式扩展名
            bool desktopSupportVideo = ((int)destDevice.VideoManager.Capacitabilities & (int)MediaCapacitabilities.SyncFromFile) == (int)MediaCapacitabilities.SyncFromFile;
            bool sourceSupportVideo = ((int)sourceDevice.VideoManager.Capacitabilities & (int)MediaCapacitabilities.SyncFromFile) == (int)MediaCapacitabilities.SyncFromFile;
            // The original file name is kept only when both devices report SyncFromFile on their
            // video managers.
            bool targetSupportFile = sourceSupportVideo && desktopSupportVideo;
            if (!targetSupportFile)
            {
                fileName = srcMusic.Title + extension;
            }

            string fileExt = originName;
            fileName = AppUtilities.EncryptFileName(fileName, '_');

            //check if have music tracks
            if (srcMusic != null && srcMusic.Size == 0)
            {
                // Zero-size tracks are logged, marked failed on the current item with a tooltip,
                // and produce no destination entry.
                System.Console.WriteLine(string.Format(ResourceStringTable.ReadEncodedString(10141), srcMusic.Path));
                curItem.FailToolTip = ResourceStringTable.ReadEncodedString(10200);
                curItem.Step = DetialStepStates.Failed;
                return null;
            }

            // The check uses the full original file name against the target's supported
            // extensions; when it fails, the name's extension is replaced with the target's encode
            // format extension.
            bool isFormatting = !AppUtilities.CheckStringContainExt(targetMgr.SupportFileExtensions, fileExt);
            if (isFormatting)
            {
                fileName = System.IO.Path.ChangeExtension(fileName, targetMgr.EncodeParams.FormatExt);
            }

            fileName = GetFileName(targetMgr.Musics, fileName);
            // The name is made unique against existing destination tracks before the entry is
            // added under the source category.
            IPlayableMedia target = targetMgr.Musics.Add(fileName, srcMusic.Category);

            if (target != null)
            {
                // If the media copy fails, the newly added entry is looked up by id and removed;
                // errors during removal are only logged, and null is returned in either case.
                if (!TransferMedia(srcMusic, target, originName, fileName, targetMgr, isFormatting, batchEnabled))
                {
                    try
                    {
                        IAudio music = targetMgr.Musics.Find(((IObjectIdKeyDataItem)target).Id);
                        targetMgr.Musics.Remove(music);
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine(ResourceStringTable.ReadEncodedString(10247) + ex.Message);
                    }
                    target = null;
                }
            }
            return target;
        }
    }
}
