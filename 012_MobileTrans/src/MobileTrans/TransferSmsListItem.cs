/*
 * Copies SMS threads, messages and their attachments from a source mobile device to a destination
 * device as one step of a larger transfer task, reporting progress and errors through the task's
 * UI. PrepareTransfer loads the source threads and measures the SMS size (and the destination's,
 * when the destination is cleared first). Transfer then makes sure the source threads are loaded
 * and calls SaveSMSItems. SaveSMSItems walks the threads, adds each thread and message to the
 * destination, copies attachment metadata and then content, and, when the destination supports
 * transactions, commits in batches and finally commits or rolls back. The inTransaction,
 * keepSyncProgress and StepState values are shared between that loop and the completion and
 * progress callbacks it registers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.Android;
using ZALRELIN.Common;
using MonoMac.Foundation;
using MonoMac.AppKit;
using ZALRELIN.Config;
using ZALRELIN.Common.Internal;

namespace MobileTrans
{
	public class TransferSmsListItem : TransferMediaListItem
	{
        /// <summary>
        /// Progress count already passed to ShowProgressStep; handlers pass only the difference
        /// from it, so each step is reported once, and the final commit uses it to report an odd
        /// leftover message.
        /// </summary>
        int keepSyncProgress;
        /// <summary>
        /// App name that RestoreDefaultSmsApp writes back to the destination as its default SMS
        /// app.
        /// </summary>
        string DefaultSmsApp;
        /// <summary>
        /// Must be true for RestoreDefaultSmsApp to change anything on the destination.
        /// </summary>
        bool IsRestoreDefaultSmsApp;
        /// <summary>
        /// After a backup-mode save, the save is repeated while this is true; the loop resets it
        /// each round.
        /// </summary>
        bool isRestoreFinished;
        /// <summary>
        /// Destination SMS size, filled by PrepareTransfer only when CleanBeforeTransfer is set;
        /// otherwise it stays 0.
        /// </summary>
        long destSMSSize;
        /// <summary>
        /// True while a destination transaction is open; then individual saves are not waited on,
        /// and the progress handlers report doubled counts.
        /// </summary>
        bool inTransaction;
        /// <summary>
        /// True only when the transaction's BatchCount is zero or negative; without a transaction
        /// batchCount stays 1, so this is false and task_ProgressChanged reports nothing.
        /// </summary>
        bool isEnableProgress;
        /// <summary>
        /// Holds the load or statistics task that PrepareTransfer is waiting on, so Cancel can stop
        /// it mid-wait.
        /// </summary>
        IAsyncTask curSyncTask;

        public TransferSmsListItem( int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask )
			:base( initialID, srcDevice, dstDevice, rootTask)
        {
            // Marks this list item as the SMS content type for the transfer UI.
            listType = MobileTrans.UI.TransferContent.kSMS;
        }

        public override long TotalSize
        {
            get
            {
                // needSpace is filled by PrepareTransfer through LoadSmsSpace with the source
                // device's SMS size.
                return needSpace;
                
            }
        }

        public override long DestTotalSize
        {
            get
            {
                return destSMSSize;
            }
        }

        protected override void Init()
        {
            GroupName = "SMS";
            // A device without an SMS manager counts as 0 messages; the progress arithmetic later
            // scales and halves this count.
            TotalCount = sourceDevice.SmsManager != null ? sourceDevice.SmsManager.SMSCount : 0;
        }

        int ShowClearSmsPanel()
        {
            var ui = rootTask.TransferUI;
            var alert = ui.CommonAlert(MobileTrans.UI.TransferAlertID.kClearSmsConFirmAlert);
            // The modal response code is returned as an int for the caller to compare.
            return (int)alert.RunModal();
        }

        int ShowInputComformPassword()
        {
            var ui = rootTask.TransferUI;
            var alert = ui.CommonAlert(MobileTrans.UI.TransferAlertID.kNotifySetDefaultSMSAppAlert);
            // RestoreDefaultSmsApp treats a response of 1 as "try again" and any other value as
            // giving up.
            return (int)alert.RunModal();
        }

        /// <summary>
        /// Exported to the Objective-C runtime under this selector name so it can be invoked by
        /// selector as well as directly.
        /// </summary>
        [Export("RestoreDefaultSmsApp")]
        public void RestoreDefaultSmsApp()
        {
            IDefaultSMSAppManager appManager = destDevice.SmsManager as IDefaultSMSAppManager;
            if (IsRestoreDefaultSmsApp && appManager != null)
            {
                if (appManager.SupportDefaultSmsApp)
                {
                    // Keeps writing the saved app name until the device reports it (compared
                    // case-insensitively), the root task is canceled, or the user answers the
                    // alert with anything other than 1.
                    while (!rootTask.IsCanceled && !string.Equals(appManager.DefaultSmsApp, DefaultSmsApp, StringComparison.InvariantCultureIgnoreCase))
                    {
                        appManager.DefaultSmsApp = DefaultSmsApp;
                        if (ShowInputComformPassword() != 1)
                            break;
                    }
                }
            }
        }

        public override void Cleanup()
        {
        }

        public override bool Transfer()
        {
            // Loading must succeed first; a cancel between loading and saving also returns false
            // without writing anything.
            if (!LoadSMSItems())
                return false;

            if (rootTask.IsCanceled)
                return false;

            return SaveSMSItems();
        }

        public override void Cancel()
        {
            // Cancels the base item first, then any load task PrepareTransfer is blocked on.
            base.Cancel();
            if (curSyncTask != null)
                curSyncTask.Cancel();
        }

        public override void PrepareTransfer()
        {
            // StepState moves Loading → Loaded here; callers can observe it while the blocking
            // loads run.
            StepState = StepStates.Loading;

            if (sourceDevice.SmsManager != null)
            {
                if (sourceDevice.SmsManager.Threads.SyncState != SyncState.kLoaded)
                {
                    if (rootTask.IsCanceled)
                        return;

                    PhoneTransferTrace.Log("Start loading sms.");

                    // Blocks until the source thread list is loaded; the progress handler is how a
                    // root-task cancel is noticed during the wait.
                    curSyncTask = sourceDevice.SmsManager.Threads.Load(null, null);
                    curSyncTask.ProgressChanged += new ProgressChangedEventHandler(DataItemSyncTask_ProgressChanged);
                    bool result = curSyncTask.WaitDone();
                    curSyncTask = null;
                }
            }

            // Fills needSpace, which TotalSize returns.
            LoadSmsSpace(sourceDevice, ref needSpace);

            // The destination is measured only when it is to be cleared before the transfer.
            if (rootTask.CleanBeforeTransfer)
            {
                var task = destDevice.SmsManager.Threads as IMobileStatistics;
                if (task != null)
                {
                    // Statistics are reloaded when marked dirty or still empty, so LoadSmsSpace
                    // reads a current size instead of a stale or zero one.
                    if (task.StatItem.IsDirtied || task.StatItem.Count == 0)
                    {
                        curSyncTask = (task as IMobileStatistics).LoadStat(null, null);
                        if (curSyncTask != null)
                            curSyncTask.WaitDone();
                        curSyncTask = null;
                    }
                }

                LoadSmsSpace(destDevice, ref destSMSSize);
            };

            StepState = StepStates.Loaded;
        }

        void DataItemSyncTask_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Checked on every progress event, so cancellation takes effect only as often as the
            // load reports progress.
            if (rootTask.IsCanceled)
            {
                if (curTask != null)
                    curTask.Cancel();
            }
        }

        /// <summary>
        /// Uses the statistics size when the thread collection provides one; only when that gives 0
        /// does it walk every thread and sum attachment sizes, so message bodies are not counted in
        /// the fallback. For example, with no statistics and two messages carrying 100- and
        /// 250-byte attachments, totalSize ends at 350. Errors are swallowed at the attachment,
        /// thread and whole-call levels, leaving whatever partial total was reached.
        /// </summary>
        void LoadSmsSpace(IMobileDevice device, ref long totalSize)
        {
            try
            {
                // Reset first so the value never accumulates across calls, even if an exception
                // follows.
                totalSize = 0;
                IMobileStatistics ms = device.SmsManager.Threads as IMobileStatistics;
                if (ms != null)
                {
                    totalSize += ms.StatItem.Size;
                }
                if (totalSize == 0)
                {
                    // Enumeration runs under the collection's SyncRoot so other code taking the
                    // same lock cannot change the thread list mid-walk.
                    lock (device.SmsManager.Threads.SyncRoot)
                    {
                        foreach (var thread in device.SmsManager.Threads)
                        {
                            try
                            {
                                foreach (var item in thread.Items)
                                {
                                    if (item.Attachments != null)
                                    {
                                        if (item.Attachments.Count > 0)
                                        {
                                            try
                                            {
                                                foreach (var attachment in item.Attachments)
                                                {
                                                    totalSize += attachment.Size;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }

                            // Stops summing once the device goes offline, keeping the size counted
                            // so far.
                            if (!device.IsOnline)
                            {
                                Console.WriteLine("Device has be disconnected when calc sms size.");
                                PhoneTransferTrace.Log("Device has be disconnected when calc sms size.");
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Makes sure the source thread list is loaded before saving; returns false on a failed
        /// load or a cancel, and true when there is nothing to load.
        /// </summary>
        bool LoadSMSItems()
        {
            bool result = true;
            StepState = StepStates.Loading;

            var srcManager = sourceDevice.SmsManager;
            var dstManager = destDevice.SmsManager;
            if (sourceDevice.SmsManager != null)
            {
                // Loading is attempted only when the manager advertises the SMS-manager capability
                // flag.
                if (sourceDevice.SmsManager.Capacitabilities.HasFlag(DeviceCapacitablilities.kSmsManager))
                {
                    if (srcManager.Threads == null || srcManager.Threads.SyncState != SyncState.kLoaded)
                    {
                        if (rootTask.IsCanceled)
                            return false;

                        PhoneTransferTrace.Log("Start loading sms.");

                        curTask = srcManager.Threads.Load(null, null);
                        result = curTask.WaitDone();

                        if (!result)
                            return result;

                        curTask = null;
                    }
                }
            }

            if (rootTask.IsCanceled)
                return false;

            StepState = StepStates.Loaded;

            return result;
        }

        /// <summary>
        /// Asks the destination to prepare for saving: kDeleteSameItem when the destination is
        /// cleared first, kDefault otherwise; the task's result is waited on but not used.
        /// </summary>
        void PrepareSaveSMS()
        {
            if (destDevice.SmsManager != null)
            {
                PurposeOfPrepareSave purpose;

                if (rootTask.CleanBeforeTransfer)
                    purpose = PurposeOfPrepareSave.kDeleteSameItem;
                else
                    purpose = PurposeOfPrepareSave.kDefault;

                curTask = destDevice.SmsManager.PrepareSave(purpose, null, null);

                if (curTask != null)
                {
                    bool result = curTask.WaitDone();
                }

                curTask = null;
            }

        }

        /// <summary>
        /// Writes every source thread and message to the destination and returns false on cancel.
        /// Saving is per item, batched in a transaction, or a single collection save in backup
        /// mode, depending on the destination's sync methods. The transaction is always closed in
        /// the finally block, so a cancel or exception still commits or rolls back.
        /// </summary>
        bool SaveSMSItems()
        {
            Loger.WriteLine("Start transfer Sms items.", ZALRELIN.Common.LogLevel.kInfo);
            int succurecount = 0;

            bool result = true;
            StepState = StepStates.Start;

            PrepareSaveSMS();

            DateTime StartTime = DateTime.Now;

            var srcManager = sourceDevice.SmsManager;
            var dstManager = destDevice.SmsManager;
            var dstThreads = destDevice.SmsManager.Threads;

            var isWindowsPhone = destDevice.DeviceInfo.OSPlatform == MobilePlatformID.kWindowsPhone;
            var isIosSrc = sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.kiOS;
            MobileSyncMethods syncMethod = dstManager.Threads.SupportSyncMethods;
            // Flags come from the destination's sync methods; item sync means each thread and
            // message is saved individually.
            bool isSupportItemSync = (syncMethod & MobileSyncMethods.kItemSync) == MobileSyncMethods.kItemSync;
            bool isSupportTransaction = (syncMethod & MobileSyncMethods.kTransaction) == MobileSyncMethods.kTransaction;
            bool hasSetDefaultSmsApp = false;
            IMobileTransaction transaction = null;
            // Transactions are used only if the flag is set and the manager also implements
            // IMobileTransaction.
            if (isSupportTransaction)
            {
                transaction = dstManager as IMobileTransaction;
                isSupportTransaction = (transaction != null);
            }
            // Default of 1 when there is no transaction; with one, the transaction's BatchCount
            // decides how many operations go into each commit.
            int batchCount = 1;
            if (isSupportTransaction)
            {
                inTransaction = transaction.BeginTransaction();
                batchCount = transaction.BatchCount;
            }

            int opCount = 0;
            isEnableProgress = (batchCount <= 0);
            try
            {
                // Threads are copied from the last index down to the first.
                for (int i = srcManager.Threads.Count - 1; i >= 0; --i)
                {
                    if (rootTask.IsCanceled)
                        return false;

                    var srcThread = srcManager.Threads[i];

                    // Each thread's messages are loaded on demand; the load result is not checked.
                    if (srcThread.Items.SyncState != SyncState.kLoaded)
                    {
                        PhoneTransferTrace.Log("Start loading sms.");
                        curTask = srcThread.Items.Load(null, null);
                        bool rres = curTask.WaitDone();
                        curTask = null;
                    }

                    if (rootTask.IsCanceled)
                        return false;

                    var addresses = srcThread.Numbers;
                    // A thread with no usable first number gets a single empty-string number so
                    // the destination thread can still be created.
                    bool bNoAddr = addresses == null || addresses.Length == 0 || string.IsNullOrEmpty(addresses[0]);
                    var srcNumbers = bNoAddr ? new string[] { string.Empty } : addresses;
                    var destTask = dstThreads.Add(srcThread.Id, srcNumbers, srcThread.Time);
                    if ((syncMethod & MobileSyncMethods.kItemSync) == MobileSyncMethods.kItemSync)
                    {
                        curTask = destTask.Save(null, null);
                        // Inside a transaction the save is not waited on; the next commit
                        // completes it.
                        if (!inTransaction)
                            curTask.WaitDone();
                        curTask = null;
                    }

                    var isMultiNumbers = !bNoAddr && addresses != null && addresses.Length > 1;

                    // The thread itself counts as one operation toward the batch limit.
                    opCount++;
                    foreach (var srcItem in srcThread.Items)
                    {
                        if (rootTask.IsCanceled)
                            return false;

                        string addr = srcItem.Number;
                        // Falls back to the thread's first number when the message has none; with
                        // no thread numbers the empty value is kept.
                        if (string.IsNullOrEmpty(addr))
                        {
                            addr = (addresses == null || addresses.Length == 0) ? srcItem.Number : addresses[0];
                        }

                        if (string.IsNullOrEmpty(addr))
                        {
                            // For an Android destination a null address is turned into an empty
                            // string.
                            if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.kAndroid)
                                addr = string.Empty;
                        }

                        succurecount++;

                        var destItem = destTask.Items.Add(srcItem.SmsType, addr, srcItem.Body);

                        SmsSendState sendState = srcItem.SendState;
                        // An iOS outbox-send-failed state is mapped to the generic send-failed
                        // state on the destination.
                        if (isIosSrc && sendState == SmsSendState.kOutboxSendFailed)
                            sendState = SmsSendState.kSendFailed;
                        destItem.SendState = sendState;

                        destItem.Read = srcItem.Read;
                        destItem.Time = srcItem.Time;
                        destItem.Subject = srcItem.Subject;
                        // Copies attachment metadata now and gets back the pairs whose content
                        // still has to be transferred, or null when the message has no
                        // attachments.
                        var Attachments = CopyAttachmentInfos(srcItem, destItem, inTransaction);
                        opCount++;
                        if (isSupportItemSync)
                        {
                            PhoneTransferTrace.Log("Start saving one sms.");
                            curTask = destItem.Save(null, null);
                            if (!inTransaction)
                            {
                                if (!curTask.WaitDone() && !hasSetDefaultSmsApp)
                                {
                                    try
                                    {
                                        if (srcItem.SmsType == SmsType.kInbox)
                                            hasSetDefaultSmsApp = true;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            curTask = null;
                            // With item sync, every message advances progress by one step.
                            ShowProgressStep(1, true);
                            OnSaveProgress(this, new ProgressChangedEventArgs(0, this));

                        }
                        else
                        {
                            // Without item sync, progress is reported every second message except
                            // in kiTunes connection mode; for example, the 4th message reports 4 /
                            // 2 = 2.
                            if (destDevice.ConnectionMode != DeviceConnectionMode.kiTunes)
                            {
                                if (succurecount % 2 == 0)
                                {
                                    ShowProgressStep(1, true);
                                    OnSaveProgress(this, new ProgressChangedEventArgs(succurecount / 2, this));
                                }
                            }

                        }

                        if (Attachments != null)
                        {
                            if (Attachments.Count > 0)
                            {
                                // Any open batch is committed and a new transaction begun before
                                // attachment content is transferred, so the content transfer runs
                                // outside the batch that added the message.
                                if (inTransaction && opCount > 0 && batchCount > 0)
                                {
                                    curTask = transaction.Commit(SaveSMSCallback, null);
                                    if (curTask != null)
                                        curTask.WaitDone();
                                    curTask = null;
                                    opCount = 0;
                                    inTransaction = transaction.BeginTransaction();

                                }

                                TransferAttachments(srcItem, destItem, inTransaction, Attachments);
                            }
                        }

                        // Commits once the operations reach batchCount + 2; with a BatchCount of
                        // 50, the commit happens when opCount reaches 52, and the count restarts
                        // at 0.
                        if (inTransaction && batchCount > 0 && opCount >= batchCount + 2)
                        {
                            curTask = transaction.Commit(SaveSMSCallback, null);
                            if (curTask != null)
                                curTask.WaitDone();
                            curTask = null;
                            opCount = 0;
                            inTransaction = transaction.BeginTransaction();
                        }
                    }



                    // For a Windows Phone destination outside kiTunes mode, each thread gets an
                    // extra outbox message with a fixed body; it is saved, then deleted and saved
                    // again, adding two operations and possibly a batch commit.
                    if (isWindowsPhone)
                    {
                        if (destDevice.ConnectionMode != DeviceConnectionMode.kiTunes)
                        {


                            string aadress = (srcNumbers.Length == 0) ? string.Empty : srcNumbers[0];
                            var zeroItem = destTask.Items.Add(SmsType.kOutbox, aadress, "OawqwkwooowpZlerpowe");
                            curTask = zeroItem.Save(null, null);
                            if (!inTransaction)
                                curTask.WaitDone();
                            curTask = null;
                            opCount++;

                            zeroItem.Delete();
                            curTask = zeroItem.Save(null, null);

                            if (curTask != null)
                            {
                                if (!inTransaction)
                                    curTask.WaitDone();
                                curTask = null;
                            }
                            opCount++;

                            if (inTransaction && batchCount > 0 && opCount >= batchCount)
                            {
                                curTask = transaction.Commit(SaveSMSCallback, null);
                                if (curTask != null)
                                    curTask.WaitDone();
                                curTask = null;
                                opCount = 0;
                                inTransaction = transaction.BeginTransaction();
                            }
                        }
                    }
                }

                // In backup mode nothing has been written item by item, so the whole destination
                // thread collection is saved here, repeating while isRestoreFinished is set.
                if ((syncMethod & MobileSyncMethods.kMask) == MobileSyncMethods.kBackup)
                {
                    while (true)
                    {
                        PhoneTransferTrace.Log("Start saving one sms.");

                        curTask = destDevice.SmsManager.Threads.Save(DeviceSaveCB, null);
                        // Save progress is forwarded to SaveData2IphoneResult, which updates the
                        // progress bar and the transfer tip text.
                        curTask.ProgressChanged += new ProgressChangedEventHandler(DataItemSaveTask_ProgressChanged);
                        if (!inTransaction)
                        {
                            result = curTask.WaitDone();
                            curTask = null;
                        }

                        if (!isRestoreFinished)
                            break;

                        isRestoreFinished = false;
                    }
                }

            }
            finally
            {
                // Runs even after an early return on cancel: a canceled task rolls back and
                // discards pending changes, and any other case commits the remaining batch.
                if (inTransaction)
                {
                    if (rootTask.IsCanceled)
                    {
                        ZALRELIN.Common.Loger.WriteLine("Start rollback databaes.", ZALRELIN.Common.LogLevel.kInfo);
                        transaction.Rollback();
                        destDevice.SmsManager.Threads.RejectChanges();
                    }
                    else
                    {
                        ZALRELIN.Common.Loger.WriteLine("Start commit databaes.", ZALRELIN.Common.LogLevel.kInfo);
                        curTask = transaction.Commit(SaveSMSCallback2, null);
                        curTask.ProgressChanged += new ProgressChangedEventHandler(task_ProgressChanged);

                        bool rs = curTask.WaitDone();
                        curTask = null;
                        // Progress during the commit counts half the messages and is doubled when
                        // reported, so an odd TotalCount needs the last one added; for example,
                        // TotalCount 7 with keepSyncProgress 3 reports 3 * 2 + 1 = 7.
                        if ((TotalCount % 2 > 0) && (!isWindowsPhone))
                        {
                            OnSaveProgress(this, new ProgressChangedEventArgs(keepSyncProgress * 2 + 1, this));
                        }
                    }
                }
            }

            // A commit callback that set Failed keeps that state; otherwise the step ends as
            // Finish.
            if (StepState != StepStates.Failed)
                StepState = StepStates.Finish;

            Loger.WriteLine("Sms transfer time: " + DateTime.Now.Subtract(StartTime).ToString(), ZALRELIN.Common.LogLevel.kInfo);

            Loger.WriteLine("Finish transfer Sms items.", ZALRELIN.Common.LogLevel.kInfo);

            return result;
        }

        /// <summary>
        /// Completion handler for batch commits: a failed commit marks the step failed and discards
        /// pending destination changes, and success leaves StepState unchanged.
        /// </summary>
        void SaveSMSCallback(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result != SyncResult.kSuccess)
            {
                StepState = StepStates.Failed;
                destDevice.SmsManager.Threads.RejectChanges();
            }

        }

        /// <summary>
        /// Completion handler for the final commit, which sets either Finish or Failed.
        /// </summary>
        void SaveSMSCallback2(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.kSuccess)
                StepState = StepStates.Finish;
            else
            {
                StepState = StepStates.Failed;
                destDevice.SmsManager.Threads.RejectChanges();
            }
        }
        /// <summary>
        /// Maps the final commit's percentage onto half of TotalCount. With TotalCount 10 and 60%,
        /// syncCount is 10 / 2 * 60 / 100 = 3. The step is advanced by the difference from the last
        /// value, and the doubled count (6) is reported only once it exceeds TotalCount / 2 (5).
        /// </summary>
        void task_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (isEnableProgress)
            {
                int syncCount = TotalCount / 2 * e.ProgressPercentage / 100;
                ShowProgressStep(syncCount - keepSyncProgress, true);
                keepSyncProgress = syncCount;
                if (inTransaction)
                {
                    if (keepSyncProgress * 2 > TotalCount / 2)
                    {
                        OnSaveProgress(this, new ProgressChangedEventArgs(keepSyncProgress * 2, this));
                    }
                }
            }
        }

        /// <summary>
        /// For a Windows Phone destination, adds each message's number that is not already present
        /// to the thread's numbers. Existing numbers are compared against the trimmed number
        /// without a trailing semicolon, but the untrimmed number is what gets added. Other
        /// platforms get dstNumbers back unchanged.
        /// </summary>
        string[] IncorporateNumbers(ISmsThread thread, string[] dstNumbers)
        {
            if (destDevice != null)
            {
                if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.kWindowsPhone)
                {
                    var allNumbers = new List<string>(dstNumbers);
                    foreach (var item in thread.Items)
                    {
                        if (!allNumbers.Contains(item.Number.Trim().TrimEnd(';')))
                            allNumbers.Add(item.Number);
                    }

                    return allNumbers.ToArray();
                }
            }

            return dstNumbers;
        }

        /// <summary>
        /// Only errors with a nonzero code reach the user; the handler is marshalled to the main
        /// thread because it shows a modal AppKit alert.
        /// </summary>
        void DeviceSaveCB(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.kError)
            {
                if (e.ErrorCode != 0)
                {
                    InvokeOnMainThread(() =>
                    {
                        SaveSMSCallback111(sender, e);
                    });
                }
            }
        }

        /// <summary>
        /// Marks the step failed on an error and picks an alert by the SMS error code, with a
        /// generic save-error alert for any other code; a canceled result shows nothing.
        /// </summary>
        void SaveSMSCallback111(object sender, SyncCompletedEventArgs e)
        {
            var ui = rootTask.TransferUI;
            NSAlert alert = null;
            var rs = e.Result;
            switch (rs)
            {
                case SyncResult.kCanceled:
                    break;

                case SyncResult.kError:
                    {
                        StepState = StepStates.Failed;
                        switch ((ZALRELIN.Device.IOS.SMSErrorCode)e.ErrorCode)
                        {
                            case ZALRELIN.Device.IOS.SMSErrorCode.kNoTestMessage:
                                alert = ui.CommonAlertWithString(MobileTrans.UI.TransferAlertID.kSMSDoesnotContainNumberAlert, e.ErrorText);

                                break;

                            case ZALRELIN.Device.IOS.SMSErrorCode.kNoAddresses:
                                alert = ui.CommonAlert(MobileTrans.UI.TransferAlertID.kInstalliOS711EnvironmentAlert);
                                break;

                            case ZALRELIN.Device.IOS.SMSErrorCode.kOversize:
                                alert = ui.CommonAlert(MobileTrans.UI.TransferAlertID.kSMSAttachmentFileIsTooBigAlert);
                                break;

                            default:
                                alert = ui.CommonAlert(MobileTrans.UI.TransferAlertID.kSaveSMSErrorAlert);

                                break;
                        }
                    }
                    break;
                default:
                    break;
            }

            if (alert != null)
            {
                System.Console.WriteLine("Error code=" + e.ErrorCode);
                var rsalert = (int)alert.RunModal();
            }
        }

        /// <summary>
        /// Forwards backup-save progress events unchanged.
        /// </summary>
        void DataItemSaveTask_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            SaveData2IphoneResult(sender, e);
        }

        /// <summary>
        /// Outside a transaction, maps the percentage onto the full TotalCount; for example,
        /// TotalCount 200 at 25% gives syncCount 50, and only the change since the last event is
        /// stepped. A user state of "Miss_Attachment" sets the transfer tip, any other non-empty
        /// state clears it, and a null state leaves it as it was.
        /// </summary>
        void SaveData2IphoneResult(object sender, ProgressChangedEventArgs e)
        {
            if (!inTransaction)
            {
                int syncCount = (int)(TotalCount * e.ProgressPercentage / 100);
                ShowProgressStep(syncCount - keepSyncProgress, true);
                keepSyncProgress = syncCount;

                var state = e.UserState as string;
                if (!string.IsNullOrEmpty(state))
                {
                    if (state == "Miss_Attachment")
                    {
                        rootTask.TransferTipInfo = "Miss_Attachment";
                    }
                    else
                    {
                        rootTask.TransferTipInfo = string.Empty;
                    }
                }

            }

            // Inside a transaction the count is not recalculated; the last value is reported
            // doubled, as in task_ProgressChanged.
            if (!inTransaction)
                OnSaveProgress(this, new ProgressChangedEventArgs(keepSyncProgress, this));
            else
                OnSaveProgress(this, new ProgressChangedEventArgs(keepSyncProgress * 2, this));
        }

        /// <summary>
        /// Creates a destination attachment for each source attachment, skipping vCards. When a
        /// file name has no extension, one is taken from the MIME type, so "photo" becomes
        /// "photo.jpg" if the lookup returns "jpg". Nameless or package attachments are copied by
        /// Assign and left out of the result; all others are returned as source-to-destination
        /// pairs for TransferAttachments. An exception skips only that attachment.
        /// </summary>
        Dictionary<IAttachment, IAttachment> CopyAttachmentInfos(ISmsItem sourceItem, ISmsItem destItem, bool inTransaction)
        {
            if (sourceItem.Attachments == null || sourceItem.Attachments.Count == 0)
                return null;


            var attachments = new Dictionary<IAttachment, IAttachment>();

            foreach (var mediaItem in sourceItem.Attachments)
            {
                try
                {
                    if (string.Equals(mediaItem.MimeType, "text/x-vCard"))
                    {
                        continue;
                    }

                    var name = mediaItem.FileName;
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (string.IsNullOrEmpty(Path.GetExtension(name)))
                        {
                            var ext = MimeTypes.ExtensionByMimeType(mediaItem.MimeType);
                            if (!string.IsNullOrEmpty(ext))
                                name = name + "." + ext;
                        }
                    }
                    // Invalid file-name characters are replaced with spaces before the name is
                    // used on the destination.
                    string _name = PathUtils.ReplaceFileNameInvalidChars(name, ' ');
                    if (string.IsNullOrEmpty(_name) || mediaItem.MediaType == MediaType.kPackage)
                    {
                        var newItem = destItem.Attachments.Add(mediaItem.Title, _name, mediaItem.MimeType, mediaItem.MediaType);

                        var assignable = newItem as IAssignable<IAttachment>;
                        if (assignable != null)
                            assignable.Assign(mediaItem);

                    }
                    else
                    {
                        var newItem = destItem.Attachments.Add(mediaItem.Title, _name, mediaItem.MimeType, mediaItem.MediaType);

                        attachments.Add(mediaItem, newItem);
                    }

                }
                catch (Exception)
                {
                }
            }

            return attachments;
        }

        /// <summary>
        /// Transfers each mapped attachment's content in turn; an attachment that fails is removed
        /// from the destination message and the rest still go ahead.
        /// </summary>
        protected void TransferAttachments(ISmsItem sourceItem, ISmsItem destItem, bool inTransaction, Dictionary<IAttachment, IAttachment> attachments)
        {
            bool result = true;
            if (attachments != null)
            {
                foreach (var item in attachments)
                {
                    var sourceAttachment = item.Key;
                    var destAttachment = item.Value;
                    result = TransferAttachment(sourceAttachment, destAttachment, inTransaction);
                    if (!result)
                    {
                        destItem.Attachments.Remove(destAttachment);
                    }
                }
            }
        }

        /// <summary>
        /// Copies metadata with Assign when supported, then moves the content. A destination that
        /// supports pull-mode put reads the source through a DeviceStreamSource; otherwise the
        /// source is opened for sequential reading and written to the destination. The stream is
        /// passed as user state so the completion callback closes it. Any exception is logged and
        /// reported as false.
        /// </summary>
        protected bool TransferAttachment(IFileMedia sourceMedia, IFileMedia destMedia, bool inTransaction)
        {
            Stream stream = null;

            try
            {
                var assignable = destMedia as IAssignable<IFileMedia>;
                if (assignable != null)
                    assignable.Assign(sourceMedia);

                bool result = false;

                var streamPut = destMedia as IPullStreamModePut;
                if (streamPut != null)
                {
                    if (rootTask.IsCanceled)
                        return false;

                    DeviceStreamSource dds = new DeviceStreamSource(sourceMedia);

                    curTask = streamPut.Put(dds, DeviceReadAttachmentCB, stream);

                    result = curTask != null && curTask.WaitDone();
                }
                else
                {
                    stream = sourceMedia.Open(FileStreamAccess.kRead, FileOptions.SequentialScan);

                    if (rootTask.IsCanceled)
                        return false;

                    // An unreadable stream leaves result false, so the caller removes the
                    // attachment.
                    if (stream.CanRead)
                    {
                        curTask = destMedia.Write(stream, DeviceReadAttachmentCB, stream);
                        result = curTask != null && curTask.WaitDone();
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Loger.Write("Transfer attachment is failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// Completion callback that closes the stream passed as user state; in pull mode that state
        /// is null, so nothing is closed.
        /// </summary>
        void DeviceReadAttachmentCB(object sender, SyncCompletedEventArgs e)
        {
            try
            {
                var stream = e.UserState as Stream;
                if (stream != null)
                    stream.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
