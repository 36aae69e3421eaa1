using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MobileTrans.UI;
using ZALRELIN.Configuration;
using ZALRELIN.Device;

namespace MobileTrans
{
    /// <summary>
    /// Runs one copy from the source to the destination: a group (Transfer*ListItem) for each kind
    /// of content the TransferParam asks for, shown in the transfer window, run one after another on
    /// a worker thread while the window runs modally. Groups and items number from 1, each group
    /// followed by its items (group 1, items 2..n, next group n+1...). Each group loads what it
    /// needs (PrepareTransfer) and then copies (Transfer), preparing the destination first
    /// (PrepareSave), which clears it when CleanBeforeTransfer is set.
    /// </summary>
    public class TransferController : IRootTransferTask
    {
        private readonly IMobileDevice destDevice;
        private readonly IMobileDevice sourceDevice;
        private readonly TransferParam param;
        private readonly int trialContactLimit;
        private readonly Transface transUI;
        private readonly List<TransferListItem> groups = new List<TransferListItem>();
        // Per group: steps done, and whether the group has ended (it then counts as whole).
        private readonly Dictionary<int, int> groupSteps = new Dictionary<int, int>();
        private readonly HashSet<int> endedGroups = new HashSet<int>();
        private TransferListItem currentGroup;
        private volatile TransferWorkState state;
        private int totalSteps;

        public TransferController(IMobileDevice dest, IMobileDevice source, TransferParam param, int trialContactLimit, Transface ui)
        {
            this.destDevice = dest;
            this.sourceDevice = source;
            this.param = param;
            this.trialContactLimit = trialContactLimit;
            this.transUI = ui;
        }

        /// <summary>
        /// Runs the copy to its end; 1 when every group ran (some items may have failed), 0 when it
        /// was cancelled, a device went away or it was running already.
        /// </summary>
        public int StartTransfer()
        {
            if (state == TransferWorkState.Working)
                return 0;
            state = TransferWorkState.Working;
            CreateGroups();
            transUI.TransferWillStart();
            foreach (TransferListItem group in groups)
            {
                transUI.AddTransferGroup(group.GroupID, group.ListType, group.SubItems.Count);
                foreach (TransferItem item in group.SubItems)
                    transUI.AddTransferTask(item.ID, item.Title, group.GroupID);
                group.ItemProgressChanged += OnItemProgressChanged;
                totalSteps += GroupSteps(group);
            }
            transUI.TransferDidStart();
            transUI.SetTransferProgress(0f);
            TransferItem.stateChangedNotify += OnItemStateChanged;
            NSApplication app = NSApplication.SharedApplication;
            Thread worker = new Thread(() =>
            {
                Run();
                app.BeginInvokeOnMainThread(() => app.StopModalWithCode((int)state));
            }) { IsBackground = true, Name = "transfer" };
            worker.Start();
            app.RunModalForWindow(transUI.TransferWindow);
            worker.Join();
            TransferItem.stateChangedNotify -= OnItemStateChanged;
            foreach (TransferListItem group in groups)
                group.ItemProgressChanged -= OnItemProgressChanged;
            return state == TransferWorkState.Completed ? 1 : 0;
        }

        private void CreateGroups()
        {
            int id = 1;
            if (param.ContactNeedTransfer)
                id = AddGroup(new TransferContactListItem(id, sourceDevice, destDevice, this, trialContactLimit, trialContactLimit != int.MaxValue));
            if (param.CalendarNeedTransfer)
                id = AddGroup(new TransferCalendarListItem(id, sourceDevice, destDevice, this));
            if (param.CallLogNeedTransfer)
                id = AddGroup(new TransferCallLogListItem(id, sourceDevice, destDevice, this));
            if (param.SMSNeedTransfer)
                id = AddGroup(new TransferSmsListItem(id, sourceDevice, destDevice, this));
            if (param.PhotoNeedTransfer)
                id = AddGroup(new TransferPhotoListItem(id, sourceDevice, destDevice, this));
            if (param.MusicNeedTransfer)
                id = AddGroup(new TransferAudioListItem(id, sourceDevice, destDevice, this));
            if (param.VideoNeedTransfer)
                id = AddGroup(new TransferVideoListItem(id, sourceDevice, destDevice, this));
            if (param.AppNeedTransfer)
                id = AddGroup(new TransferAppListItem(id, sourceDevice, destDevice, this));
        }

        private int AddGroup(TransferListItem group)
        {
            groups.Add(group);
            groupSteps[group.GroupID] = 0;
            return group.GroupID + group.SubItems.Count + 1;
        }

        private static int GroupSteps(TransferListItem group)
        {
            return Math.Max(group.TotalCount, 1);
        }

        private void Run()
        {
            using (new NSAutoreleasePool())
            {
                foreach (TransferListItem group in groups)
                {
                    if (IsCanceled || !IsDevicesOnline)
                        break;
                    currentGroup = group;
                    try
                    {
                        group.PrepareTransfer();
                        long needSpace = group.TotalSize - (CleanBeforeTransfer ? group.DestTotalSize : 0);
                        if (needSpace > 0 && !CheckDestDeviceFreeSpace(needSpace))
                        {
                            PhoneTransferTrace.Log("not enough space on the destination for " + group.ListType);
                            group.StepState = StepStates.Failed;
                        }
                        else if (!IsCanceled)
                            group.Transfer();
                    }
                    catch (Exception ex)
                    {
                        PhoneTransferTrace.Log("transfer of " + group.ListType + " failed: " + ex);
                        group.StepState = StepStates.Failed;
                    }
                    finally
                    {
                        group.Cleanup();
                    }
                    if (!IsCanceled)
                        EndGroup(group);
                }
                currentGroup = null;
                if (IsCanceled)
                    return;
                if (IsDevicesOnline)
                {
                    SaveBackupDeviceInfo();
                    state = TransferWorkState.Completed;
                }
                else
                    state = TransferWorkState.Failed;
            }
        }

        /// <summary>
        /// A backup (010) keeps the source's device info beside its items: a restore of it connects
        /// only when the archive holds one.
        /// </summary>
        private void SaveBackupDeviceInfo()
        {
            IBackupDeviceInfo backupInfo = destDevice.DeviceInfo as IBackupDeviceInfo;
            if (backupInfo == null)
                return;
            backupInfo.Assign(sourceDevice.DeviceInfo);
            IAsyncTask task = backupInfo.Save(null, null);
            if (task != null && !task.WaitDone())
                PhoneTransferTrace.Log("the source's device info was not saved into the backup");
        }

        public void CancelTransfer()
        {
            if (state != TransferWorkState.Working)
                return;
            state = TransferWorkState.Canceled;
            TransferListItem group = currentGroup;
            if (group != null)
                group.Cancel();
        }

        private void OnItemStateChanged(object sender, ItemChangedEventArgs e)
        {
            TransferTaskState taskState;
            switch (e.ItemState)
            {
                case DetialStepStates.Finish: taskState = TransferTaskState.Finished; break;
                case DetialStepStates.Failed: taskState = TransferTaskState.Failed; break;
                case DetialStepStates.Cancelled: taskState = TransferTaskState.Skipped; break;
                case DetialStepStates.Normal: return;
                default: taskState = TransferTaskState.Transfering; break;
            }
            transUI.BeginInvokeOnMainThread(() => transUI.SetTaskState(e.ItemID, taskState));
        }

        /// <summary>
        /// An item's own progress (percent); reports whose state is the group itself count items,
        /// which UpdateProgress shows already.
        /// </summary>
        private void OnItemProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            TransferItem item = e.UserState as TransferItem;
            if (item == null)
                return;
            float progress = Math.Max(0, Math.Min(100, e.ProgressPercentage)) / 100f;
            transUI.BeginInvokeOnMainThread(() => transUI.SetTaskProgress(item.ID, progress));
        }

        /// <summary>
        /// A group that has ended counts whole in the transfer's progress, whatever its items did.
        /// </summary>
        private void EndGroup(TransferListItem group)
        {
            lock (groupSteps)
                endedGroups.Add(group.GroupID);
            UpdateProgress(group.GroupID, 0);
        }

        private float Progress()
        {
            int done = 0;
            foreach (TransferListItem group in groups)
                done += endedGroups.Contains(group.GroupID) ? GroupSteps(group) : Math.Min(groupSteps[group.GroupID], GroupSteps(group));
            return totalSteps == 0 ? 1f : (float)done / totalSteps;
        }

        #region IRootTransferTask
        public void Cancel()
        {
            CancelTransfer();
        }

        /// <summary>
        /// Whether the destination's card, or else its memory, has needSpace bytes free (true when
        /// the destination tells no space).
        /// </summary>
        public bool CheckDestDeviceFreeSpace(long needSpace)
        {
            IStorageSpaceInfos infos = destDevice.StorageInfos;
            if (infos == null)
                return true;
            if (infos.SyncState != SyncState.Loaded)
            {
                IAsyncTask task = infos.Load(null, null);
                if (task == null || !task.WaitDone())
                    return true;
            }
            IStorageSpaceInfo space = infos.Card != null && infos.Card.Total > 0 ? infos.Card : infos.Memory;
            return space == null || space.Total <= 0 || space.Available >= needSpace;
        }

        /// <summary>
        /// step items of group nGroupID are done (a negative step rolls the group back).
        /// </summary>
        public void UpdateProgress(int nGroupID, int step)
        {
            float progress;
            int groupDone;
            lock (groupSteps)
            {
                int done;
                groupSteps.TryGetValue(nGroupID, out done);
                groupSteps[nGroupID] = groupDone = Math.Max(0, done + step);
                progress = Progress();
            }
            transUI.BeginInvokeOnMainThread(() =>
            {
                transUI.SetGroupFinishItemCount(nGroupID, groupDone);
                transUI.SetTransferProgress(progress);
            });
        }

        /// <summary>
        /// The folder the workers read media into (made when missing; the program empties it when
        /// it quits).
        /// </summary>
        public string TransferCachePath
        {
            get { return Directory.CreateDirectory(ZalrelinConfig.AppConfig.WorkingDirectory.TransferCachePath).FullName; }
        }

        public bool CleanBeforeTransfer
        {
            get { return param.CleanBeforeTransfer; }
        }

        public TransferWorkState CurrentState
        {
            get { return state; }
        }

        public bool IsCompleted
        {
            get { return state == TransferWorkState.Completed; }
        }

        public bool IsCanceled
        {
            get { return state == TransferWorkState.Canceled; }
        }

        public string TransferTipInfo { get; set; }

        public Transface TransferUI
        {
            get { return transUI; }
        }

        public bool IsDevicesOnline
        {
            get { return sourceDevice.IsOnline && destDevice.IsOnline; }
        }
        #endregion
    }
}
