/*
 * Runs a multi-stage erase of one connected phone and reports each stage's status to a Transface
 * UI. SEControl_setPara must run first to bind the device, the UI and the wipe level.
 * prepareWipeData then shows the confirm window, and SEControl_WipeData starts the chain. Each
 * completion callback reports the item that finished and starts the next FullWipe: app, media and
 * photo stages run first. Apple devices run a battery wipe before these and, after them, personal
 * info plus a free-space pass once the device reconnects; Android devices follow the stages with a
 * free-space fill and a factory reset. Shared fields carry state between these callbacks and the
 * disconnect handlers: current item, last step, cancel and success flags, and the running task.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MobileTrans.UI;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;
using AssemblyLoader;

namespace ZALRELIN.Control.SE 
{
	
	/// <summary>
	/// Holds all wipe state for a single device; the fields below are read and written from wipe
	/// callbacks and from main-thread delegates.
	/// </summary>
	public class SEControl : NSObject
	{
		#region Methods
		/// <summary>
		/// Passed unchanged to every FullWipe call; replaced by SEControl_setPara.
		/// </summary>
		private WipeLevel myWipeLevel = WipeLevel.TemporaryLevel;
		/// <summary>
		/// Device handed in by SEControl_setPara; its DisConnected event is watched and its
		/// platform decides disconnect alerts.
		/// </summary>
		private IMobileDevice mCurrentDevice;
		/// <summary>
		/// Device actually wiped: the same object as mCurrentDevice on Android, a new
		/// DeviceConnection built from its base info for Apple devices.
		/// </summary>
		private IMobileDevice mPluginDevice;
		/// <summary>
		/// Once true, DeviceDisConnectEvent no longer calls ForceClose.
		/// </summary>
		private bool mErrorCode = false;
		private bool myIsWipeCanceled = false;
		private bool myIsWipeSuccessed = false;
		private bool myHasPassedWarning = false;
		/// <summary>
		/// True while restoreToFactorySettings loops, so an Android disconnect during factory reset
		/// raises no alert.
		/// </summary>
		private bool mEraseBusy = false;
		/// <summary>
		/// Last step reported through onWipeStepChanged; the shared completion handler switches on
		/// it to tell which stage ended. FullWipeBattery is also set directly after the Apple
		/// personal-info stage to mean a restart is expected.
		/// </summary>
		private WipeStep backupStep=WipeStep.Unknown;
		
		//启动数据磨除进程的Task
		private IAsyncTask mDataWipeTask = null;
		//使用这个变量确定正在抹数据的item
		private WipeListItem curWipeListItem = WipeListItem.WipeNote;	
		public MobileTrans.UI.Transface transUI;
	  	/// <summary>
	  	/// Sent with every status update so the UI can match it to its task.
	  	/// </summary>
	  	public int eraseTaskID;
		public SEControl ()
		{
			myWipeLevel = WipeLevel.TemporaryLevel;
			backupStep = WipeStep.Unknown;
			curWipeListItem = WipeListItem.WipeNote;
		}
		
		//设备提前断开
		public void deviceDisConnectWhenWipe(){
			// Alerts fire only while an item is being wiped.
			if (curWipeListItem!=WipeListItem.WipeNote) {
				if (mCurrentDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
				{
					// mEraseBusy is set during the factory-reset loop, where the device is
					// expected to drop off.
					if (!mEraseBusy)
					{
						InvokeOnMainThread(delegate
						{
							disconnectWhenPluginAndroidDevice();
						});
					}
				}
			}
			// After FullWipeBattery the Apple device restarts on purpose, so that disconnect is
			// not reported.
			if (backupStep!=WipeStep.FullWipeBattery && curWipeListItem!=WipeListItem.WipeNote) {
				if (mCurrentDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhoneiPod)
				{
					InvokeOnMainThread(delegate
					{
						disconnectWhenPluginAppleDevice();
					});
				}
			}
			
		}

		/// <summary>
		/// Marks the current and all later items failed in the UI. Example: if curWipeListItem
		/// casts to 3, types 3, 4 and 6 are reported failed and 1 and 2 are left alone.
		/// </summary>
		private void pauseWipeSetStep()
		{
			int[] types = new int[]{1, 2, 3, 4, 6};
			int length = types.GetLength(0);
			for(int i = 0; i < length; i++)
			{
				int type = types[i];
				if (type >= (int)curWipeListItem) {
					wipeDataTransferStatus(type, WipeStatus.eWipeFailed, 100);
				}
			}
			if (mCurrentDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android) {

				// On Android the fill-blank and personal-data items are marked failed directly,
				// whatever the numeric comparison above gave.
				if (curWipeListItem==WipeListItem.WipeFillBlankData) {
					wipeDataTransferStatus(6, WipeStatus.eWipeFailed, 100);
					wipeDataTransferStatus(4, WipeStatus.eWipeFailed, 100);
				} else if (curWipeListItem==WipeListItem.WipePersonalData) {
				wipeDataTransferStatus(4, WipeStatus.eWipeFailed, 100);
				}
			}
		}
		
		/// <summary>
		/// True only after the app stage set myIsWipeSuccessed and the personal-info stage set
		/// FullWipeBattery, until a later run end or cancel clears the flag.
		/// </summary>
		public bool getDeviceisWipeState(){
			if (backupStep  == WipeStep.FullWipeBattery && myIsWipeSuccessed) {
				return true;
			}
			return false;
		}

		void DeviceDisConnectEvent(object sender, EventArgs e)
		{
			// mErrorCode is set when a run ends through wrongButtonControlForSE, restoreFinished
			// or eventFinished_FinalWipingFreeSpace after the warning was passed.
			if (!mErrorCode) {
				ForceClose();
			}
		}
		
		public void ForceClose(){
			// Apple devices are expected to drop off after FullWipeBattery, so only an earlier
			// disconnect cancels; any Android disconnect cancels.
			if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhoneiPod) {
				if (backupStep!=WipeStep.FullWipeBattery) {
					cancelWipeTask();
				}
			}
			else if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
			{
				cancelWipeTask();
			}
		}

		/// <summary>
		/// Setting myIsWipeCanceled makes the step, progress and completion handlers stop their
		/// task instead of starting the next stage.
		/// </summary>
		private void cancelWipeTask()
		{
			if (mDataWipeTask != null) {
				mDataWipeTask.Cancel();
				mDataWipeTask = null;
			}
			myHasPassedWarning = false;
			myIsWipeSuccessed = false;
			myIsWipeCanceled = true;
		}

		/// <summary>
		/// Unlike cancelWipeTask, leaves the cancel and success flags untouched; resetting
		/// backupStep makes getDeviceisWipeState false and lets ForceClose cancel again.
		/// </summary>
		public void OnClosed(EventArgs e)
		{
			backupStep = WipeStep.Unknown;
			if (mDataWipeTask != null)	{
				mDataWipeTask.Cancel();
				mDataWipeTask = null;
			}
		}

		/// <summary>
		/// Same reset as OnClosed.
		/// </summary>
		public void SEControl_WipeDatastop(EventArgs e)
		{
			backupStep = WipeStep.Unknown;
			if (mDataWipeTask != null)	{
				mDataWipeTask.Cancel();
				mDataWipeTask = null;
			}
		}
		
		/// <summary>
		/// Runs before confirmation: checks whether wiping may go ahead, sets mPluginDevice and
		/// opens the confirm window; an exception is logged and the window is not opened.
		/// </summary>
		public void prepareWipeData()
		{
			try {
				if (mCurrentDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhoneiPod) {
					bool checkSysVer = CheckVersion();

					// A failed CheckVersion ends the method here, so the confirm window never
					// opens.
					if (!checkSysVer) {
						InvokeOnMainThread(delegate{
							NSAlert checkVersionAlert = transUI.CommonAlert(TransferAlertID.eAppleDeviceToLow);
							checkVersionAlert.RunModal();
						});
						return ;
						}

					Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(8532), ResourceStringTable.ReadEncodedString(8577));		
					IDeviceInfo OldDeviceInfo = mCurrentDevice.DeviceInfo;
					DeviceBaseInfo BaseInfo = new DeviceBaseInfo (OldDeviceInfo.DeviceNode,OldDeviceInfo.Alias, OldDeviceInfo.Manufacturer, OldDeviceInfo.Model, OldDeviceInfo.OSPlatform, OldDeviceInfo.SmallIcon, OldDeviceInfo.LargeIcon, OldDeviceInfo.IsUnknown);
					// Apple devices are wiped through a separate connection built from the same
					// base info.
					mPluginDevice = new DeviceConnection(BaseInfo);
					bool blnSuccess = mPluginDevice.Connect ();
				}
				else if(mCurrentDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
				{
				Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(8532), ResourceStringTable.ReadEncodedString(8628));	
				bool OSVersionIsEmpty = string.IsNullOrEmpty(mCurrentDevice.DeviceInfo.OSVersion);
				bool result = false;
				try
				{
					// A version string that Version cannot parse leaves result false, so no
					// warning. Example: "4.4.2" is at least "4.4" and, with an external card path,
					// shows the warning; "4.3" does not.
					result = (new Version(mCurrentDevice.DeviceInfo.OSVersion) >= new Version("4.4"));
				}
				catch (Exception )
				{
				}
				
				bool cardPathIsEmpty = string.IsNullOrEmpty(mCurrentDevice.StorageInfos.ExternalCard.RootPath);
				if (!OSVersionIsEmpty && result && !cardPathIsEmpty)
				{
					InvokeOnMainThread(delegate{
						NSAlert KitKatWarningAlert = transUI.CommonAlert(TransferAlertID.kitKatWipableWarning);
						KitKatWarningAlert.RunModal();
					});
				}
	                // Android devices are wiped through the same object.
	                mPluginDevice = mCurrentDevice;
				}
				
				InvokeOnMainThread(delegate{
					transUI.openConfirmWipeWindow();
				});
			}
			catch (Exception ex)
			{
				myIsWipeSuccessed = false;
				Loger.WriteLine("Prepare Data For Wipe Error:" + ex, LogLevel.Error);
			}
		}
		
		public void SEControl_WipeData(object sender, EventArgs e)
		{
			prepareWindow_EraseEvent();
		}
		//真正开始抹除，根据平台不同走不同流程
		private void prepareWindow_EraseEvent()
		{
			// Null until SEControl_setPara or prepareWipeData sets it.
			if (mPluginDevice == null)
				return;
			// Clears any earlier cancel so this run's callbacks proceed.
			myIsWipeCanceled = false;
			myHasPassedWarning = true;
			if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhoneiPod)
			{
				bool blockLock = true;
				bool breakFlag = false;
					// blockLock stays true here, so no wipe starts for a missing, offline or
					// non-Apple current device.
					if (mCurrentDevice == null || mCurrentDevice.IsOnline == false || mCurrentDevice.DeviceInfo.OSPlatform != MobilePlatformID.iPhoneiPod)
						blockLock = true;
					else
					{
						blockLock = waitForDoEraseCommandAfterBackup(out breakFlag);
					}
					if (!breakFlag &&! blockLock)
					{
	                IWipeManager manager = mPluginDevice.WipeManager;
						if (manager == null)
	                    return;
	                // The Apple chain starts with the battery category; its completion handler
	                // starts the app stage.
	                mDataWipeTask = manager.FullWipe(myWipeLevel, WipeCategory.eWipeBattery, eventFinished_AppleDeviceWipeAllData, onWipeStepChanged, null);
				}
				
			}
			else if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
			{
				// Android starts at the app stage; the UI is set to 1% before the task runs.
				curWipeListItem = WipeListItem.WipeApp;
				myHasPassedWarning = true;

					IWipeManager manager = mPluginDevice.WipeManager;
					if (manager == null)
	               		 return;
				InvokeOnMainThread(delegate{
					transUI.openWipeWindowforSE();
					
					wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, 1);
				});
					//启动数据磨除进程的Task
				mDataWipeTask = manager.FullWipe(myWipeLevel, WipeCategory.eWipeApp, eventFinished_AndroidDeviceWipeAllData, onWipeStepChanged, null);
				mDataWipeTask.ProgressChanged += ReportEvent;
			}
		}
		
		/// <summary>
		/// Returns true while the backup encryption check still fails, which blocks the wipe;
		/// bBreakFlag is true when the user declined a retry. Device info that is not
		/// IIOSDeviceInfo leaves ret at -1, so the result is true.
		/// </summary>
		private bool waitForDoEraseCommandAfterBackup(out bool bBreakFlag)
		{
				var result = false;
				bool backupCancelled = false;
				IIOSDeviceInfo diOld = (mCurrentDevice.DeviceInfo as IIOSDeviceInfo);
				int ret = -1;
				if (diOld != null)
				{
					ret = isBackupEncryption(mCurrentDevice);
					if (ret != 0)
					{
						bool breakFlag = false;
						// Loops until the check returns 0 or the user declines; an alert result of
						// 1 means retry.
						while (ret != 0)
						{
							// InvokeOnMainThread waits for the delegate, so breakFlag and
							// backupCancelled are set before they are read below.
							InvokeOnMainThread(delegate{
								NSAlert alert = null;
								// -35 gets the password alert; any other nonzero code gets the
								// backup-failed alert.
								if (ret == -35)
								{
									alert = transUI.CommonAlert(TransferAlertID.backupPasswordIssue);
								}else
								{
									alert = transUI.CommonAlert(TransferAlertID.iosBackupFailed);
								}
								breakFlag = (alert.RunModal()==1);
								
								backupCancelled = (breakFlag==false);
							});

								if (breakFlag)
								{
									ret = isBackupEncryption(mCurrentDevice);
								}
								else
								{
									break;
								}
						}
					}
				}
				bBreakFlag = backupCancelled;
				result = ret != 0;
				return result;
		}
		
		/// <summary>
		/// Returns 0 when no check is needed or when anything throws, including device info that is
		/// not IIOSDeviceInfo. Otherwise it asks the iTunes manager and stores the answer in the
		/// device flag, so a stored 0 skips the query next time.
		/// </summary>
		private int isBackupEncryption(IMobileDevice deviceImpl)
		{
			try
			{
				IIOSDeviceInfo diOld = (deviceImpl.DeviceInfo as IIOSDeviceInfo);
				//不用判断是否加密
				if (diOld.EncryiTunesBackupFlag == 0)
				{
					return 0;
				}
				
					int isEncry = (deviceImpl as IiOSManagers).ITunesManager.IsEncryBeforeBackup();
					diOld.EncryiTunesBackupFlag = isEncry;
				return isEncry;
			}
			catch
			{
				return 0;
			}
			
		}
		//每次抹数据的状态都是以Type为参数进行传递
		private void wipeDataTransferStatus(int type, WipeStatus status, int percent)
		{
			// Status updates are dropped while no UI is bound.
			if (transUI != null) {
				transUI.transferTaskForSE(type,status,percent,eraseTaskID);
			}
		}

		private void onWipeStepChanged(object sender, WipeStepChangedEventArgs args)
		{
			// Recorded before the cancel check so the completion handler sees the step that just
			// ran.
			backupStep = args.Step;
			if (myIsWipeCanceled)
			{
				if (mDataWipeTask != null)
				{
					mDataWipeTask.Cancel();
					mDataWipeTask = null;
				}
				return;
			}
		}

		private void ReportEvent(object sender, ProgressChangedEventArgs e)
		{
			// A cancelled run stops its task at the next progress event.
			if (myIsWipeCanceled)
			{
				if (mDataWipeTask != null)
				{
					mDataWipeTask.Cancel();
					mDataWipeTask = null;
				}
				return;
			}
			if (curWipeListItem != WipeListItem.WipeNote)
			{
				InvokeOnMainThread(delegate{
					if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
					{
						if (curWipeListItem == WipeListItem.WipePersonalData && e.ProgressPercentage == 100)
						{
							wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, 99);
							return;
						}
					}
					// 0 and 1 are ignored because each stage already reported 1 at start, and 100
					// or more shows as 99, leaving 100 to the completion handler. Example: 57
					// shows as 57, 100 as 99.
					if (e.ProgressPercentage > 1 && e.ProgressPercentage < 100)
					{
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, e.ProgressPercentage);
					}
					else if (e.ProgressPercentage >= 100)
					{
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, 99);
					}
				});
			}
		}

		private void eventFinished_AppleDeviceWipeAllData(object sender, SyncCompletedEventArgs args)
		{
			// Queued on the main thread so the alert and window calls below run there.
			BeginInvokeOnMainThread(delegate{
				try{
				if (myIsWipeCanceled)
				{
					if (mDataWipeTask != null)
					{
						mDataWipeTask.Cancel();
						mDataWipeTask = null;
					}
					return ;
				}
				mDataWipeTask = null;
				switch (args.Result)
				{
					case SyncResult.Failed:
						int alertResult = -1;
						InvokeOnMainThread(delegate{
							NSAlert alert = transUI.CommonAlert(TransferAlertID.wipeDeviceRestartWarning);
							alertResult = alert.RunModal();
						});
						// An alert result of 0 ends the chain; any other result restarts the
						// battery wipe.
						if (alertResult == 0)
							return ;
						IWipeManager manager1 = mPluginDevice.WipeManager;
						if (manager1 == null)
	                    return;
	                    mDataWipeTask = manager1.FullWipe(myWipeLevel, WipeCategory.eWipeBattery, eventFinished_AppleDeviceWipeAllData, onWipeStepChanged, null);
						break;
					case SyncResult.Successed:
						// Battery stage done: moves to the app stage and hands completion to the
						// shared stage handler.
						curWipeListItem = WipeListItem.WipeApp;
						IWipeManager manager = mPluginDevice.WipeManager;
						if (manager == null)
	                    return;
						transUI.openWipeWindowforSE();
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, 1);
	                    mDataWipeTask = manager.FullWipe(myWipeLevel, WipeCategory.eWipeApp, eventFinished_AndroidDeviceWipeAllData, onWipeStepChanged, null);
						mDataWipeTask.ProgressChanged += ReportEvent;
						break;
		            case SyncResult.Cancel:
		                break;
				}
				
				}catch(Exception)
				{
					
				}
			});
		}
		
		/// <summary>
		/// Shared handler for the app, media and photo stages of both platforms: detaches progress
		/// from the finished task, reports its result and starts the next stage. A failed stage is
		/// reported but the chain still goes on.
		/// </summary>
		private void eventFinished_AndroidDeviceWipeAllData(object sender, SyncCompletedEventArgs args)
		{
			//抹除结束，报错判断，标志更改等
			try{
			mDataWipeTask.ProgressChanged -= ReportEvent;
			mDataWipeTask = null;
			
			if (myIsWipeCanceled)
			{
				return ;
			}
			
			// A step other than these three starts nothing, and the chain stops.
			switch (backupStep)
			{
				case WipeStep.FullWipeApp:
					// Feeds getDeviceisWipeState.
					myIsWipeSuccessed = true;
					if (args.Result == SyncResult.Successed)
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeSuccess, 100);
					else
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeFailed, 100);
					curWipeListItem = WipeListItem.WipeMedia;
					wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, 1);
					mDataWipeTask = mPluginDevice.WipeManager.FullWipe(myWipeLevel, WipeCategory.eWipeMedia, eventFinished_AndroidDeviceWipeAllData, onWipeStepChanged, null);
					break;
				case WipeStep.FullWipeMedia:
					if (args.Result == SyncResult.Successed)
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeSuccess, 100);
					else
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeFailed, 100);
					curWipeListItem = WipeListItem.WipePhoto;
					wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, 1);
					mDataWipeTask = mPluginDevice.WipeManager.FullWipe(myWipeLevel, WipeCategory.ewipePhoto, eventFinished_AndroidDeviceWipeAllData, onWipeStepChanged, null);
					break;
				case WipeStep.FullWipePhoto:
					if (args.Result == SyncResult.Successed)
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeSuccess, 100);
					else
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeFailed, 100);
					// After photos, Apple devices go to personal info and Android devices to a
					// free-space fill.
					if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhoneiPod)
					{
	               		curWipeListItem = WipeListItem.WipePersonalData;
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, 1);
						mDataWipeTask = mPluginDevice.WipeManager.FullWipe(myWipeLevel, WipeCategory.eWipePersonalInfo, eventFinished_AndroidDeviceWipePersonalInfo, onWipeStepChanged, null);
					}
					else if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
					{
						curWipeListItem = WipeListItem.WipeFillBlankData;
						wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, 1);
						mDataWipeTask = mPluginDevice.WipeManager.FullWipe(myWipeLevel, WipeCategory.eWipeFreeSpace, eventFinished_AndroidDeviceWipeFreeSpace, onWipeStepChanged, null);
					}
					break;
			}
			// Each newly started stage gets the same progress handler.
			if (mDataWipeTask != null)
			{
				mDataWipeTask.ProgressChanged += ReportEvent;
			}

		}catch (Exception)
		{
		}
		}
		
		private void eventFinished_AndroidDeviceWipePersonalInfo(object sender, SyncCompletedEventArgs args)
		{
			// With no task held, only a failure is reported.
			if (mDataWipeTask == null){
				if(args.Result != SyncResult.Successed){
					wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeFailed, 100);
					wrongButtonControlForSE();
				}
				return;
			}
			mDataWipeTask.ProgressChanged -= ReportEvent;
			mDataWipeTask = null;
			
			if (args.Result == SyncResult.Successed)
			{
				// Marks the expected restart, so disconnect handlers leave the run alone and
				// SEControl_WipingDeviceConnect resumes it on reconnect.
				backupStep = WipeStep.FullWipeBattery;
				if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhoneiPod)
				{
					InvokeOnMainThread(delegate{transUI.wipeDeviceWillRestartForSE();});
				}
			}else
			{
					wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeFailed, 100);
					wrongButtonControlForSE();
			}
		}

		private void eventFinished_AndroidDeviceWipeFreeSpace(object sender, SyncCompletedEventArgs args)
		{
			if (myIsWipeCanceled)
			{
				if (mDataWipeTask != null)
				{
					mDataWipeTask.Cancel();
					mDataWipeTask = null;
				}
				return;
			}
			// On success the factory reset starts under the personal-data item, with no 1% report
			// first.
			if (args.Result == SyncResult.Successed)
			{
				wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeSuccess, 100);
				curWipeListItem = WipeListItem.WipePersonalData;
				mDataWipeTask = mPluginDevice.WipeManager.FullWipe(myWipeLevel, WipeCategory.eWipeFactoryReset, eventFinished_AndroidDeviceFactoryReset, onWipeStepChanged, null);
				mDataWipeTask.ProgressChanged += ReportEvent;
			}
			else
			{
				wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeFailed, 100);
				wrongButtonControlForSE();
			}
		}

		private void eventFinished_AndroidDeviceFactoryReset(object sender, SyncCompletedEventArgs args)
		{
			// Queued so this callback returns without waiting for the restore loop.
			BeginInvokeOnMainThread(restoreToFactorySettings);
		}
		
		public void SEControl_WipingDeviceConnect(object sender, EventArgs e)
		{
			// Acts only after the personal-info stage set FullWipeBattery: reports that item done
			// and runs a final free-space pass over a new connection.
			if (backupStep == WipeStep.FullWipeBattery) {
				wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeSuccess, 100);
				curWipeListItem = WipeListItem.WipeFillBlankData;
				wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eInWiping, 1);
				IDeviceInfo OldDeviceInfo = mCurrentDevice.DeviceInfo;
				DeviceBaseInfo BaseInfo = new DeviceBaseInfo (OldDeviceInfo.DeviceNode,OldDeviceInfo.Alias, OldDeviceInfo.Manufacturer, OldDeviceInfo.Model, OldDeviceInfo.OSPlatform, OldDeviceInfo.SmallIcon, OldDeviceInfo.LargeIcon, OldDeviceInfo.IsUnknown);
				mPluginDevice = new DeviceConnection(BaseInfo);
				
				bool blnSuccess = mPluginDevice.Connect ();
				
				mDataWipeTask = mPluginDevice.WipeManager.FullWipe(myWipeLevel,WipeCategory.eWipeFreeSpace, eventFinished_FinalWipingFreeSpace, onWipeStepChanged, null);
				mDataWipeTask.ProgressChanged += ReportEvent;
			}
		}
		
		/// <summary>
		/// Reads the StringsVersion key from a dictionary built from a resource string and requires
		/// at least 6.0. Example: "7.1" passes and "5.1" fails; a missing key throws in Version and
		/// yields false.
		/// </summary>
		private bool CheckVersion()
		{
			bool result=false;

			try{	
			 NSDictionary dict = new NSDictionary(ResourceStringTable.ReadEncodedString(2728));
			 string produceVersion = (NSString)dict.ObjectForKey((NSString)"StringsVersion");
				Loger.WriteLine(ResourceStringTable.ReadEncodedString(8745) + produceVersion, LogLevel.Error);
				Version v1 = new Version("6.0");
				Version v2 = new Version(produceVersion);
				if (v2 >= v1)
					return true;
			}catch(Exception)
			{
				
			}
			return result;
		}

		private void disconnectWhenPluginAppleDevice()
		{
			// Marks remaining items failed, shows the alert, then sets WipeNote so later progress
			// events are ignored.
			pauseWipeSetStep();
			NSAlert alert = transUI.CommonAlert(TransferAlertID.disconnectWhenPluginAppleDevice);
			alert.RunModal();
			curWipeListItem = WipeListItem.WipeNote;
		}
		
		private void disconnectWhenPluginAndroidDevice()
		{
			pauseWipeSetStep();
			// The Android variant uses the same alert.
			NSAlert alert = transUI.CommonAlert(TransferAlertID.disconnectWhenPluginAppleDevice);
			alert.RunModal();
			curWipeListItem = WipeListItem.WipeNote;
		}
		
		/// <summary>
		/// Ends a run as failed: mErrorCode stops later disconnects from cancelling, and the last
		/// item (6 on Apple, 4 on Android) is marked failed.
		/// </summary>
		private void wrongButtonControlForSE()
		{
			if (myHasPassedWarning) {
				myHasPassedWarning = false;
				mErrorCode = true;
			}
			myIsWipeSuccessed = false;
			curWipeListItem = WipeListItem.WipeNote;
			InvokeOnMainThread(delegate{
				if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhoneiPod) {
					wipeDataTransferStatus(6, WipeStatus.eWipeFailed, 100);
				} else {
					wipeDataTransferStatus(4, WipeStatus.eWipeFailed, 100);
				}
			});
		}

		private void restoreToFactorySettings()
		{
			
			if (mCurrentDevice != null) {
				if (mCurrentDevice.IsOnline) {
					// Disconnect handling is detached while the device resets, so ForceClose
					// cannot cancel, and reattached afterward.
					mCurrentDevice.DisConnected -= DeviceDisConnectEvent;
					mEraseBusy = true;
					int ret=-1;
					ret = transUI.openRestoreWindow();
					// A 0 from openRestoreWindow while the wiped device is online issues another
					// factory reset and reopens the window; any other value or going offline ends
					// the loop.
					while (mPluginDevice.IsOnline && ret==0)
					{
						IAsyncTask task = mPluginDevice.WipeManager.FullWipe(myWipeLevel, WipeCategory.eWipeFactoryReset, null, null, null);
						ret = transUI.openRestoreWindow();
					}
					mEraseBusy = false;
					mCurrentDevice.DisConnected += DeviceDisConnectEvent;
					restoreFinished();
				}
				}
		}

		/// <summary>
		/// Ends a finished run: sets WipeNote and reports the last item done.
		/// </summary>
		private void restoreFinished()
		{
			if (myHasPassedWarning) {
				myHasPassedWarning = false;
				mErrorCode = true;
			}
			curWipeListItem = WipeListItem.WipeNote;
			myIsWipeSuccessed = false;
			InvokeOnMainThread(DeviceDisConnectEvent1);
		}
		
		private void DeviceDisConnectEvent1()
		{
			// Marks the last item (6 on Apple, 4 on Android) successful and records a usage count.
			if (mPluginDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhoneiPod) {
				wipeDataTransferStatus(6, WipeStatus.eWipeSuccess, 100);
				Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(8898), ResourceStringTable.ReadEncodedString(8939));
			} else {
				wipeDataTransferStatus(4, WipeStatus.eWipeSuccess, 100);
				Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(8898), ResourceStringTable.ReadEncodedString(8986));
			}
		}

		private void eventFinished_FinalWipingFreeSpace(object sender, SyncCompletedEventArgs args)
		{
			// Failure ends the run as failed; success ends it the same way restoreFinished does.
			if (args.Result != SyncResult.Successed)
			{
				wipeDataTransferStatus((int)curWipeListItem, WipeStatus.eWipeFailed, 100);
				wrongButtonControlForSE();
				return;
			}
			if (myHasPassedWarning) {
				myHasPassedWarning = false;
				mErrorCode = true;
			}
			curWipeListItem = WipeListItem.WipeNote;
			myIsWipeSuccessed = false;
			InvokeOnMainThread(DeviceDisConnectEvent1);
		}

		/// <summary>
		/// Must run before any other entry point; binds one device to both roles, plus the UI and
		/// level.
		/// </summary>
		public void SEControl_setPara(IMobileDevice dev,Transface TransUI,WipeLevel level)
		{
			mCurrentDevice = dev;
			mPluginDevice = dev;
			myWipeLevel = level;
			transUI = TransUI;
			// Removing before adding keeps the handler from being attached twice when called
			// again.
			mCurrentDevice.DisConnected-=DeviceDisConnectEvent;
			mCurrentDevice.DisConnected+=DeviceDisConnectEvent;
		}
		#endregion
	}
}
