/*
 * Builds the "Apps" group of a device-to-device transfer from the source device's user apps and
 * copies each one by reading its package into a cache folder and installing it on the destination.
 * Init fills SubItems, and PrepareTransfer sizes what a clean would remove. Transfer optionally
 * deletes the destination's user apps, then runs the per-item read and install loop, then a batch
 * save. Install completion comes back through OnSaveAppCompleted on the main thread, which sets
 * each item's step. The iosSupportNotAlert and iosAppOvermuch fields carry the user's answer to an
 * alert back into the install loop.
 */
using System;
using System.IO;
using System.Linq;
using ZALRELIN.Device;
using SyncMethods = ZALRELIN.Device.MobileSyncMethods;
using ZALRELIN.Device.Android;
using ZALRELIN.Common;
using MonoMac.Foundation;
using AssemblyLoader;

using MobileTrans.UI;


namespace MobileTrans
{
    public class TransferAppListItem : TransferMediaListItem
    {
        /// <summary>
        /// Sum of the sizes of the destination's non-system apps, excluding the daemon app, that a
        /// clean would remove. It is reset and recomputed by PrepareTransfer and stays zero when
        /// CleanBeforeTransfer is off.
        /// </summary>
        long allAppSize = 0;
        /// <summary>
        /// Set once the user declines in the install-failure alert. From then on every remaining
        /// item is marked Cancelled instead of transferred, and nothing here clears it again.
        /// </summary>
        bool iosAppOvermuch = false;
        /// <summary>
        /// Cleared before each install attempt and set by OnSaveAppCompletedMain when the user
        /// answers 1 to the alert. It tells the install loop to retry the same package.
        /// </summary>
        bool iosSupportNotAlert = false;
        /// <summary>
        /// Package excluded from both listing and cleaning, so the helper app on the device is
        /// never copied or deleted. Init replaces this default when the source device has a
        /// DaemonManager.
        /// </summary>
        string daemonAppPackageName = "com.paragon-software.extfs_reader_app";

        public TransferAppListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
            : base(initialID, srcDevice, dstDevice, rootTask)
        {
            // Only the list type is set here; the base constructor takes the IDs, devices and root
            // task.
            this.listType = TransferContent.Apps;
        }

        /// <summary>
        /// Reports allAppSize, so the value is only meaningful after PrepareTransfer has run.
        /// </summary>
        public override long DestTotalSize
        {
            get { return allAppSize; }
        }

        protected override void Init()
        {
            this.GroupName = "Apps";
            // Item IDs start one past groupID and rise by one per included app. For example,
            // groupID 100 with three user apps gives IDs 101, 102 and 103.
            int count = 0;
            int itemID = groupID + 1;

            if (sourceDevice.DaemonManager != null)
            {
                daemonAppPackageName = sourceDevice.DaemonManager.PackageName;
            }

            if (sourceDevice.AppManager != null)
            {
                foreach (IDeviceAppItem appItem in sourceDevice.AppManager.Applications)
                {
                    // System apps and the daemon app are skipped. The package comparison ignores
                    // case, so a differently cased daemon name still matches. Each included app's
                    // size is added to needSpace.
                    if (!appItem.IsSystem && !String.Equals(appItem.PackageName, daemonAppPackageName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        TransferItem item = new TransferItem(itemID, appItem.DisplayName, groupID, appItem);
                        needSpace += appItem.Size;
                        SubItems.Add(item);
                        count++;
                        itemID++;
                    }
                }
            }
            // With no AppManager on the source, no items are added and TotalCount is 0.
            this.TotalCount = count;
        }

        
        /// <summary>
        /// The result is read after InvokeOnMainThread returns, so it depends on that call waiting
        /// for the block to finish before res is returned.
        /// </summary>
        private int AlertH2AOvermuchAppCommon()
        {
            int res = 0;

            this.InvokeOnMainThread(() =>
            {
                var alert = rootTask.TransferUI.CommonAlert(TransferAlertID.H2IOvermuchApp);
                res = (int)alert.RunModal();
            });

            return res;
        }

        /// <summary>
        /// Same pattern as above, but the alert carries the item name. Called from the
        /// install-failure callback, whose answer decides whether to retry.
        /// </summary>
        private int AlertH2AOvermuchApp(string itemName)
        {
            int res = 0;

            this.InvokeOnMainThread(() =>
            {
                var alert = rootTask.TransferUI.CommonAlertWithString(TransferAlertID.AndroidOverMuchMedia, itemName);
                res = (int)alert.RunModal();
            });

            return res;
        }
        
        public override void PrepareTransfer()
        {
            this.StepState = StepStates.Loading;
            allAppSize = 0;
            if (rootTask.CleanBeforeTransfer)
            {
                // The destination list is loaded synchronously if needed; the load result is not
                // checked, and the sum uses whatever the list then holds.
                if (destDevice.AppManager.Applications.SyncState != SyncState.Loaded)
                {
                    PhoneTransferTrace.Log("Load applications from destination device.");
                    curTask = destDevice.AppManager.Applications.Load(null, null);
                    bool res = curTask.WaitDone();
                    curTask = null;
                }

                // Despite its name, srcAppItems holds the destination device's apps here. The same
                // filter as Init applies: non-system apps, excluding the daemon package.
                IAppItemList srcAppItems = destDevice.AppManager.Applications;
                for (int appIndex = srcAppItems.Count - 1; appIndex >= 0; appIndex--)
                {
                    IDeviceAppItem app = srcAppItems[appIndex];
                    if (!app.IsSystem)
                    {
                        if (!String.Equals(app.PackageName, daemonAppPackageName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            allAppSize += app.Size;
                        }
                    }
                }
            }

            this.StepState = StepStates.Loaded;
        }

        public override bool Transfer()
        {
            this.StepState = StepStates.Loading;
            // Clean phase. It deletes the destination's user apps one at a time, saving after each
            // delete, before anything is copied.
            if (rootTask.CleanBeforeTransfer)
            {
                if (destDevice.AppManager.Applications.SyncState != SyncState.Loaded)
                {
                    PhoneTransferTrace.Log("Load applications from destination device.");
                    curTask = destDevice.AppManager.Applications.Load(null, null);
                    bool res = curTask.WaitDone();
                    curTask = null;
                }

                IAppItemList srcAppItems = destDevice.AppManager.Applications;
                // The loop walks from the end, which keeps the unvisited lower indexes valid if a
                // saved delete removes the entry from the list.
                for (int appIndex = srcAppItems.Count - 1; appIndex >= 0; appIndex--)
                {
                    // Cancelling only stops the deletions here. Control then reaches the copy
                    // loop, whose first cancel check returns false before any item is copied.
                    if (rootTask.IsCanceled)
                    {
                        break;
                    }

                    IDeviceAppItem app = srcAppItems[appIndex];
                    if (!app.IsSystem)
                    {
                        if (!String.Equals(app.PackageName, daemonAppPackageName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            ((IDataItem)app).Delete();
                            curTask = app.Save(null, null);
                            bool res = curTask.WaitDone();
                            curTask = null;
                        }
                    }
                }
            }

            this.StepState = StepStates.Loaded;
            String appCacheDir = rootTask.TransferCachePath;
            // The copy phase starts; appCacheDir holds each package file between reading and
            // installing.
            this.StepState = StepStates.Start;
            foreach (var item in this.SubItems)
            {
                if (rootTask.IsCanceled)
                {
                    return false;
                }
                this.curItem = item;
                // Once the user has declined in the alert, this branch is skipped and the item is
                // marked Cancelled.
                if (!iosAppOvermuch)
                {
                    curItem.Step = DetialStepStates.Start;
                    // There are two steps per app, read and install. currentStep counts them for
                    // progress and is bumped after each step that completes.
                    stepCount = 2;
                    currentStep = 0;

                    if (rootTask != null)
                    {
                        // A lost device fails only the current item; the loop moves on and checks
                        // again for each later item.
                        if (!rootTask.IsDevicesOnline)
                        {
                            PhoneTransferTrace.Log(String.Format("Stop transfer as device lost."));
                            curItem.Step = DetialStepStates.Failed;
                            continue;
                        }
                    }

                    IDeviceAppItem srcAppItem = (IDeviceAppItem)curItem.TransferObject;
                    // The cache file is named from the package name with invalid file-name
                    // characters replaced by spaces, plus the item's extension.
                    String appFileName = PathUtils.ReplaceFileNameInvalidChars(srcAppItem.PackageName, ' ') +
                        "." + srcAppItem.Extension;

                    String appFilePath = AppUtilities.CombinePath(appCacheDir, appFileName);
                    curTask = srcAppItem.Read(appFilePath, null, null);
                    curTask.ProgressChanged += OnMediaProgress;
                    // If reading the package fails, the item is marked Failed and no install is
                    // tried.
                    if (curTask.WaitDone())
                    {
                        currentStep++;
                        curTask = null;

                        // Retry loop. It runs the install again only when the completion callback
                        // asked for a retry; every other outcome breaks out.
                        while (true)
                        {
                            iosSupportNotAlert = false;
                            // OnSaveAppCompleted sets the item's final step from the sync result.
                            // This loop only waits and decides whether to retry.
                            IDeviceAppItem appItem = destDevice.AppManager.Applications.Install(appFilePath, AppInstallMedia.File, true, OnSaveAppCompleted, null, out curTask);
                            // If Install returns no item or no task, the loop exits without
                            // changing the item's step from Start.
                            if (appItem != null && curTask != null)
                            {
                                //// Copy attribute properties
                                if (appItem is IMobileAssignable)
                                {
                                    (appItem as IMobileAssignable).Assign(srcAppItem);
                                }

                                curTask.ProgressChanged += OnMediaProgress;
                                // On failure the pending changes on the new item are rejected
                                // before a retry or exit, so a retry starts from a fresh Install
                                // call.
                                if (curTask.WaitDone())
                                {
                                    curTask = null;
                                    break;                                 
                                }
                                else
                                {
                                    
                                    ((IDataItem)appItem).RejectChanges();
                                    curTask = null;
                                    // Set by OnSaveAppCompletedMain when the user chose to go on
                                    // after the iOS "too many apps" alert. The install is then
                                    // tried again for the same file, unless the task was
                                    // cancelled. The flag is cleared before each try.
                                    if (iosSupportNotAlert && !rootTask.IsCanceled)
                                    { 
                                        continue;
                                    }
                                    break;
                                }
                            }
                            curTask = null;
                            break;
                        }

                        currentStep++;
                    }
                    else
                    {
                        curItem.Step = DetialStepStates.Failed;
                    }
                    curTask = null;
                }
                else
                {
                    curItem.Step = DetialStepStates.Cancelled;
                }
                // Progress advances once per item, whether it finished, failed or was cancelled.
                ShowProgressStep(1, true);
            }

            // The batch save runs only when the destination's write flags equal AsyncWrite.
            // Otherwise the step is set to Finish directly.
            if ((destDevice.AppManager.Applications.SupportSyncMethods & SyncMethods.Write) == SyncMethods.AsyncWrite)
            {
                curTask = destDevice.AppManager.Applications.Save(OnBatchSave, null);
                if (curTask != null)
                {
                    // If the batch save fails or returns no task, StepState is left at Start. The
                    // method still returns true; only the step state reflects the batch result.
                    if (curTask.WaitDone())
                    {
                        this.StepState = StepStates.Finish;
                    }
                }
                curTask = null;
            }
            else
            {
                this.StepState = StepStates.Finish;
            }
            return true;
        }

        private void OnSaveAppCompleted(Object sendObject, SyncCompletedEventArgs e)
        {
            // Completion can arrive off the main thread, so it is marshalled there before curItem
            // and the alert are touched.
            this.InvokeOnMainThread(() =>
            {
                OnSaveAppCompletedMain(sendObject, e);
            });
        }

        private void OnSaveAppCompletedMain(Object sendObject, SyncCompletedEventArgs e)
        {
            switch (e.Result)
            {
                case SyncResult.Success:
                    curItem.Step = DetialStepStates.Finish;
                    break;
                case SyncResult.Cancel:
                    curItem.Step = DetialStepStates.Cancelled;
                    break;
                case SyncResult.Fail:
                    if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
                    {
                        // Only this iOS error code shows the alert. An answer of 1 sets the retry
                        // flag; any other answer sets iosAppOvermuch, which cancels all remaining
                        // items.
                        if (e.ErrorCode == 4)
                        {
                            string itemCaption = String.Empty;
                            if (this.curItem != null)
                            {
                                itemCaption = this.curItem.ItemCaption;
                            }

                            iosSupportNotAlert = (AlertH2AOvermuchApp(itemCaption) == 1);
                            // When the user chose to retry, the item is not marked Failed, because
                            // the install loop will try it again.
                            iosAppOvermuch = !iosSupportNotAlert;
                        }
                        else
                        {
                            iosSupportNotAlert = false;
                        }
                    }
                    else
                    {
                        iosSupportNotAlert = false;
                    }

                    // Set failed detail info
                    if (!iosSupportNotAlert)
                    {
                        curItem.Step = DetialStepStates.Failed;
                        // Any failure that is not retried gets a tooltip from the Android error
                        // mapping, on iOS too.
                        curItem.FailToolTip = AndroidAppInstallFailDetail((int)e.ErrorCode, e.ErrorText);
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps known Android install error codes to English descriptions. Any code not listed
        /// falls back to the device's own errorText, which may be empty or null.
        /// </summary>
        public static string AndroidAppInstallFailDetail(int errorCode, string errorText)
        {
            String appErrDetail = String.Empty;
            switch ((AndroidAppInstallErrorCode)errorCode)
            {
                case AndroidAppInstallErrorCode.FaildConflictingProvider:
                    appErrDetail = "Fail to copy the application of the source device to destination device as there are the same content providers of the source device and destination device in it.";
                    break;
                case AndroidAppInstallErrorCode.FailedConflictingShareUserID:
                    appErrDetail = "Fail to copy the application of the source device to destination device as the same shared user exists in destination device.";
                    break;
                case AndroidAppInstallErrorCode.FailedUpdateExistingSystemApp:
                    appErrDetail = "Fail to copy individually back up system files of the source device to destination device.";
                    break;
                case AndroidAppInstallErrorCode.FailedContainerResource:
                    appErrDetail = "Application installer can not access container resource files.";
                    break;
                case AndroidAppInstallErrorCode.FailedOlderSdk:
                    appErrDetail = "The application requires a lower version operating system.";
                    break;
                case AndroidAppInstallErrorCode.FailedAlreadyExists:
                    appErrDetail = "The application has been installed in destination device.";
                    break;
                case AndroidAppInstallErrorCode.FailedInvalidApk:
                    appErrDetail = "The installation package of this application is wrong.";
                    break;
                case AndroidAppInstallErrorCode.FailedInvalidUri:
                    appErrDetail = "Can not find this application.";
                    break;
                case AndroidAppInstallErrorCode.FailedInsufficientStorage:
                    appErrDetail = "Destination device has no enough space for copying this app.";
                    break;
                case AndroidAppInstallErrorCode.FailedVerificationFailure:
                    appErrDetail = "The application fails to pass the authentication password about install_runtime_resources.";
                    break;
                case AndroidAppInstallErrorCode.FailedPackageChanged:
                    appErrDetail = "The application package in destination device has changed.";
                    break;
                case AndroidAppInstallErrorCode.FailedVerificationTimeout:
                    appErrDetail = "Application installation request has expired.";
                    break;
                case AndroidAppInstallErrorCode.FailedVerificationRejected:
                    appErrDetail = "Application installation request is rejected.";
                    break;
                case AndroidAppInstallErrorCode.FailedPackageUpdated:
                    appErrDetail = "The install application package is newer than already installed package.";
                    break;
                case AndroidAppInstallErrorCode.FailedPackageCorrupted:
                    appErrDetail = "The application is damaged, can not install";
                    break;
                default:
                    appErrDetail = errorText;
                    break;
            }

            return appErrDetail;
        }
    }
}
