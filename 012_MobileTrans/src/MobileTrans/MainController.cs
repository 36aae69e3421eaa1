/*
 * Coordinates the phone transfer window. It owns two DeviceConnectController instances and one
 * RestoreControl, and for each work mode it decides which of them is the current source and which
 * is the current destination. It attaches its handlers to that pair and subscribes to
 * DeviceManager insert and remove events. USB notifier callbacks and DeviceManager events place
 * devices into empty slots on thread-pool threads. After that, TransferItemController statistics
 * are loaded on the main thread and the start button is enabled or disabled. The expected call
 * order is the constructor, then InitializeComponent(ui), then ChangeWorkMode. User actions such
 * as btnCopy_Click, the wipe buttons or swapping follow, and ExitTranferPage undoes the mode
 * setup. The pair fields, currentmodelType and the flags are shared, unsynchronized, between the
 * main thread and worker threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MonoMac.Foundation;
using MonoMac.AppKit;
using ZALRELIN.Device;
using ZALRELIN.Control.SE;
using System.Threading;
using ZALRELIN.Configuration;
using ZALRELIN.DeviceManagement;
using ZALRELIN.USBDeviceNotifier;
using ZALRELIN.Device.Backup.Archive;
using ZALRELIN.Device.IOS;
using AssemblyLoader;

namespace MobileTrans
{
	/// <summary>
	/// Implements IRestoreDelegate because InitDeviceController sets this object as the
	/// RestoreControl's RestoreDelegate. The restore control then calls the methods in the restore
	/// delegate region. The NSWindowDelegate base supplies InvokeOnMainThread and
	/// BeginInvokeOnMainThread, which the event handlers use to reach the UI.
	/// </summary>
	public class MainController : NSWindowDelegate, IRestoreDelegate
	{
		//device for source
		DeviceConnectController deviceController1;
		//device for destination
		DeviceConnectController deviceController2;

		/// <summary>
		/// Builds per-content statistics for the current pair. Its Device and OppositeDevice are
		/// set from the source and destination right before each load or reset, and ResetTransInfo
		/// clears them again afterwards.
		/// </summary>
		TransferItemController transItemController;

		//device for backup file
		RestoreControl deviceController3;
		/// <summary>
		/// Points at deviceController1 in device, backup and wipe modes and at deviceController3
		/// when restoring from a backup. After a swap it points at whichever controller was the
		/// destination before.
		/// </summary>
		IConnectionPage currentSrcController;

		/// <summary>
		/// Starts as deviceController2 and changes only through a swap or ExitTranferPage. All
		/// destination-side handlers (the ones ending in 1) hang off whatever this points to.
		/// </summary>
		IConnectionPage currentDstController;

		#region protected items
		/// <summary>
		/// Set to true only when the user accepts the trial in btnCopy_Click's trial-limit sheet.
		/// InitializeComponent resets it, and HasTryCopyInTrial exposes it.
		/// </summary>
		bool bLatestTryTrial = false;
		MobileTrans.UI.Transface transUI;

		public event EventHandler WipingDeviceConnect;
        private USBNotifier usbNotifier = null;
        TransferController transferController = null;
        /// <summary>
        /// Tells whether the destination is cleaned before a transfer, and GetFormatTransferParam
        /// turns it into TransferParam.CleanBeforeTransfer. It drops back to false on swap, on exit
        /// and when the destination device is removed, and each of these also updates the UI.
        /// </summary>
        bool bClearDestination = false;
        public bool HasTryCopyInTrial { get{return bLatestTryTrial;} }

        /// <summary>
        /// Mirrors DeviceManager.Devices.Count at the moment of the last insert, remove or
        /// auto-host pass. The UI receives it, and the flip control is enabled only while it is
        /// above zero.
        /// </summary>
        private int mobileConnectCount;
        /// <summary>
        /// Non-null only while btnCopy_Click shows the trial-limit sheet. ModalWindowWillClose and
        /// ShowTrialRegistWindow compare against it to recognize that window.
        /// </summary>
        private NSWindow trialRegWnd = null;
        /// <summary>
        /// Makes the version alert in RefreshStartCopyState appear once. It is re-armed by a new
        /// restore selection, a swap and each inserted device.
        /// </summary>
        private bool HasAlertBackup;
        /// <summary>
        /// NotSpecified after ExitTranferPage. getOtherDevice, the insert path and most handlers
        /// branch on it, so they stay inert until a mode is chosen again.
        /// </summary>
        private UI.TransMode currentmodelType;
        /// <summary>
        /// Created in btnWipeData_prepare and replaced on each prepare. While it reports a wipe in
        /// progress, iPhone removal and reinsertion are handled specially.
        /// </summary>
        SEControl transBlockEventHandle;
        /// <summary>
        /// A device left over from a finished transfer. In DataErasure mode AutoHostDevices places
        /// it as the source before any other device and then clears it.
        /// </summary>
        IMobileDevice device_ToWiped = null;
        /// <summary>
        /// Devices that announced a restart during a transfer. When such a device is the source,
        /// the next LoadControllerTransInfo forces a reload and removes it from this list.
        /// </summary>
        List<IMobileDevice> errorDevice = new List<IMobileDevice>();

        /// <summary>
        /// Only builds the controllers here. The UI object and the USB listener arrive later in
        /// InitializeComponent, so no handler that touches transUI may run before that call.
        /// </summary>
        public MainController()
        {
            HasAlertBackup = false;
            mobileConnectCount = 0;
            Console.WriteLine("MainController created");
            InitDeviceController();

        }
        /// <summary>
        /// Detaches first and then attaches, so calling this repeatedly leaves each current
        /// controller with one subscription per handler. Source events go to device_Changed,
        /// device_Loaded and device_DisConnected, while destination events go to the variants
        /// ending in 1.
        /// </summary>
        private void ControllerInit()
        {
            RemoveDevicecontrollerEvents();
            if (currentSrcController != null)
            {
                currentSrcController.DeviceChanged += device_Changed;
                currentSrcController.DeviceLoaded += device_Loaded;
                currentSrcController.DeviceDisConnected += device_DisConnected;
            }
            if (transItemController != null)
            {
                transItemController.DeviceStateLoaded += device_DeviceStateLoaded;
            }
            if (currentDstController != null)
            {
                currentDstController.DeviceChanged += device_Changed1;
                currentDstController.DeviceLoaded += device_Loaded1;
                currentDstController.DeviceDisConnected += device_DisConnected1;
            }
        }
        /// <summary>
        /// Acts only on the controllers that are current at call time. Callers must run it before
        /// reassigning currentSrcController or currentDstController, because once the fields change
        /// the old controller can no longer be reached here.
        /// </summary>
        private void RemoveDevicecontrollerEvents()
        {
            if (currentSrcController != null)
            {
                currentSrcController.DeviceChanged -= device_Changed;
                currentSrcController.DeviceLoaded -= device_Loaded;
                currentSrcController.DeviceDisConnected -= device_DisConnected;
            }
            if (currentDstController != null)
            {
                currentDstController.DeviceChanged -= device_Changed1;
                currentDstController.DeviceLoaded -= device_Loaded1;
                currentDstController.DeviceDisConnected -= device_DisConnected1;
            }
        }

        /// <summary>
        /// Fixes the initial roles, with deviceController1 as the source and deviceController2 as
        /// the destination, and makes this object the restore control's delegate. The restore
        /// controller serves as the source only in RestoreFromBackup mode.
        /// </summary>
        private void InitDeviceController()
        {
            deviceController1 = new DeviceConnectController();
            deviceController2 = new DeviceConnectController();

            transItemController = new TransferItemController();
            deviceController3 = new RestoreControl();
            deviceController3.RestoreDelegate = this;

            deviceController1.DeviceType = DeviceTypes.Source;
            deviceController2.deviceType = DeviceTypes.Destination;
        }
        /// <summary>
        /// Must run once after the constructor and before ChangeWorkMode. It hands the UI to all
        /// three worker controllers, resets the pair to the default controllers, starts USB
        /// listening with the two callbacks below, and routes WillClose of every tip window to
        /// ModalWindowWillClose.
        /// </summary>
        public void InitializeComponent(MobileTrans.UI.Transface ui)
        {
            Console.WriteLine("MainController InitializeComponent called");
            transUI = ui;

            deviceController1.transUI = transUI;
            deviceController2.transUI = transUI;
            transItemController.transUI = transUI;
            currentSrcController = this.deviceController1;
            currentDstController = this.deviceController2;

            bLatestTryTrial = false;

            usbNotifier = new USBNotifier();
            usbNotifier.SetUSBNotifierConnectCallback(usbNotifierConnectCallback);
            usbNotifier.SetUSBNotifierDisConnectCallback(usbNotifierDisConnectCallback);
            bool res = usbNotifier.StartListen();

            this.transUI.AndroidAuthorizeTipWindow.WillClose += this.ModalWindowWillClose;
            this.transUI.USBDebugTipWindow.WillClose += this.ModalWindowWillClose;
            this.transUI.LGPTPWindow.WillClose += this.ModalWindowWillClose;
            this.transUI.AndroidRecommendationWindow.WillClose += this.ModalWindowWillClose;
            this.transUI.iOSRecommendationWindow.WillClose += this.ModalWindowWillClose;
            this.transUI.AndroidReconnectTipWindow.WillClose += this.ModalWindowWillClose;
            this.transUI.ConnectWindow.WillClose += this.ModalWindowWillClose;
         }

        //maps the restore mode of the ui to the backup file type of the backup device
        public BackupFileType switchRestoreMode(MobileTrans.UI.RestoreMode restoreMode)
        {
            // Unknown modes fall back to the SyroMex file type.
            BackupFileType oldType = BackupFileType.SyroMex;
            // Each UI restore mode maps to the backup file type of the same meaning. For example,
            // RestoreMode.iCloudBackup becomes BackupFileType.iCloud, even though the names
            // differ.
            switch (restoreMode)
            {
                case MobileTrans.UI.RestoreMode.SyroMex:
                    oldType = BackupFileType.SyroMex;
                    break;
                case MobileTrans.UI.RestoreMode.BlackBerry:
                    oldType = BackupFileType.BlackBerry;
                    break;
                case MobileTrans.UI.RestoreMode.iTunesBackup:
                    oldType = BackupFileType.iTunesBackup;
                    break;
                case MobileTrans.UI.RestoreMode.iTunesMusic:
                    oldType = BackupFileType.iTunesMusic;
                    break;
                case MobileTrans.UI.RestoreMode.iCloudBackup:
                    oldType = BackupFileType.iCloud;
                    break;
                default:
                    oldType = BackupFileType.SyroMex;
                    break;
            }
            return oldType;
        }

        /// <summary>
        /// Sets the file type directly without any notification. ChangeRestoreMode instead tells
        /// the restore control through restoreModeChanged so it can react.
        /// </summary>
        public void setRestoreMode(MobileTrans.UI.RestoreMode restoreMode)
        {
            deviceController3.FileType = switchRestoreMode(restoreMode);
        }
        public void ChangeRestoreMode(MobileTrans.UI.RestoreMode restoreMode)
        {
            BackupFileType type = switchRestoreMode(restoreMode);
            deviceController3.restoreModeChanged(type);
        }
        /// <summary>
        /// Clears the statistics and the item selections before the restore control switches to the
        /// new backup, so no numbers from the previous backup stay visible. It then re-arms the
        /// version alert and re-evaluates the start button.
        /// </summary>
        public void ChangeSelectRestore(NSDictionary restoreInfo)
        {
            ResetTransInfo(true);
            deviceController3.restoreListChanged(restoreInfo);
            HasAlertBackup = false;
            RefreshStartCopyState();
        }

        /// <summary>
        /// Returns null when info is null. The same happens when the key is missing, because a null
        /// objValue makes strValue null and the resulting exception is caught, and when the value
        /// is not an NSString. For example, a dictionary holding a number under a key yields null
        /// for that key.
        /// </summary>
        public string GetiCloudBackupInfo(NSDictionary info, string key)
        {
            string strReturn = null;
            if (info == null)
            {
                return null;
            }
            try
            {
                NSObject objValue = null;
                bool bExist = info.TryGetValue(new MonoMac.Foundation.NSString(key), out objValue);
                NSString strValue = objValue as NSString;
                strReturn = strValue.ToString();
            }
            catch
            {
                strReturn = null;
            }
            return strReturn;
        }

        /// <summary>
        /// Ignored outside RestoreFromBackup mode. Every field of the iCloud device info is read
        /// through GetiCloudBackupInfo, so missing keys leave null fields rather than failing. A
        /// null backupPath is passed on as a null string.
        /// </summary>
        public void ChangeiCloudBackup(NSString backupPath, NSDictionary info, bool forceLoad)
        {
            if (currentmodelType == MobileTrans.UI.TransMode.RestoreFromBackup)
            {
                iCloudDeviceInfo iClouddeviceInfo = new iCloudDeviceInfo();

                iClouddeviceInfo.UUID = GetiCloudBackupInfo(info, "UUID");

                iClouddeviceInfo.Version = GetiCloudBackupInfo(info, "ProductVersion");

                iClouddeviceInfo.IMEI = GetiCloudBackupInfo(info, "IMEI");

                iClouddeviceInfo.DisplayName = GetiCloudBackupInfo(info, "DisplayName");

                iClouddeviceInfo.SerialNumber = GetiCloudBackupInfo(info, "SerialNumber");

                iClouddeviceInfo.Model = GetiCloudBackupInfo(info, "ProductType");

                iClouddeviceInfo.BackupTime = GetiCloudBackupInfo(info, "LastBackupTime");

                deviceController3.ChangeiCloudBackup((backupPath != null) ? backupPath.ToString() : null, iClouddeviceInfo, forceLoad);

                RefreshStartCopyState();
            }
        }

        /// <summary>
        /// Reconnects the destination controller when it has its show-again flag set, and otherwise
        /// reconnects the source. It uses the two fixed controllers, not the current pair, so after
        /// a swap the roles named here no longer match the screen.
        /// </summary>
        public void androidUSBDebugShowAgain()
        {
            if (deviceController2.ifNeedShowAgain)
            {
                deviceController2.reConnectDevice();
            }
            else
            {
                deviceController1.reConnectDevice();
            }
        }
        /// <summary>
        /// Changes the mode. It picks the source controller (the restore control only for
        /// RestoreFromBackup), records the switch through the product client, and re-subscribes to
        /// DeviceManager. For any specified mode it also rewires handlers, places connected devices
        /// and force-loads statistics.
        /// </summary>
        public void ChangeWorkMode(MobileTrans.UI.TransMode workMode)
        {
            currentmodelType = workMode;
            #region device_info_collect
            string tagname = string.Empty;
            // Any other value, such as NotSpecified, leaves tagname empty and the source
            // controller unchanged, so nothing is recorded.
            switch (workMode)
            {
                case MobileTrans.UI.TransMode.BackupRestore:
                    {
                        tagname = "switchtobackup";
                        currentSrcController = deviceController1;
                    }
                    break;
                case MobileTrans.UI.TransMode.RestoreFromBackup:
                    {
                        currentSrcController = deviceController3;
                        tagname = "switchtorestore";
                    }
                    break;
                case MobileTrans.UI.TransMode.DeviceToDevice:
                    {
                        currentSrcController = deviceController1;
                        tagname = "switchtodevice";
                    }
                    break;
                case MobileTrans.UI.TransMode.DataErasure:
                    {
                        currentSrcController = deviceController1;
                        tagname = "switchtowipe";
                    }
                    break;
                default:
                    break;
            }
            if (!string.IsNullOrEmpty(tagname)) { Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(1305), tagname); }
              
            #endregion
            // Handlers are removed before they are added on every mode change, so switching modes
            // again without leaving the page never attaches them twice.
            DeviceManager.DeviceInserted -= DeviceInserted;
            DeviceManager.DeviceRemoved -= DeviceRemoved;
            DeviceManager.DeviceInserted+= DeviceInserted;
            DeviceManager.DeviceRemoved += DeviceRemoved;

            // The restore control is told about every mode, including those where it is not the
            // source.
            deviceController3.ActionWorkModeChange(workMode);
            if (currentmodelType != MobileTrans.UI.TransMode.NotSpecified)//防止离开页面后，用户未改变模式情况下，继续检测，检测到新设备和事件
            {
                ControllerInit();
                // Runs after the handlers are attached, so devices already connected are placed
                // into empty slots right away.
                AutoHostDevices();
                // Wipe mode has no transfer items, so it skips the statistics reset and load.
                // device_Loaded likewise skips them in this mode.
                if (workMode != MobileTrans.UI.TransMode.DataErasure)
                {
                    ResetTransInfo(true);
                    LoadControllerTransInfo(true);
                }
            }
            ControllerInit();
        }
        /// <summary>
        /// Reverses ChangeWorkMode. It detaches handlers while the pair still points at the current
        /// controllers, clears their devices and pages, and restores the original roles and pair.
        /// It then resets statistics, unsubscribes from DeviceManager and sets NotSpecified so
        /// later device events are ignored.
        /// </summary>
        public void ExitTranferPage()
        {
            RemoveDevicecontrollerEvents();

            // Clears whichever controllers are current, which in restore mode includes the restore
            // control as the source.
            currentSrcController.Device = currentDstController.Device = null;
            transItemController.OppositeDevice = transItemController.Device = null;

            currentSrcController.CurrentPage = ConnectionPageType.Welcome;
            currentDstController.CurrentPage = ConnectionPageType.Welcome;

            // After a swap, deviceController2 may still carry the Source role. Resetting both here
            // makes the next mode start from the default roles.
            deviceController1.deviceType = DeviceTypes.Source;
            deviceController2.deviceType = DeviceTypes.Destination;

            currentSrcController = this.deviceController1;
            currentDstController = this.deviceController2;

            ResetTransInfo(false);


            DeviceManager.DeviceInserted -= DeviceInserted;
            DeviceManager.DeviceRemoved -= DeviceRemoved;

            currentmodelType = UI.TransMode.NotSpecified;

            bClearDestination = false;
            transUI.ChangeDestinationClearState(false);
        }
        //change select device
        public void DeviceSelectChanged(NSDictionary deviceInfo, MobileTrans.UI.MobileIdentifier nMobileID)
        {
            // Matches the UI entry to a connected device by comparing its device_id string with
            // DeviceInfo.Id, and leaves the pair unchanged when nothing matches. Picking a source
            // resets statistics first. Picking a destination is honored only in device-to-device
            // and restore modes.
            IMobileDevice[] arrDevices = DeviceManager.Devices.ToArray();
            foreach (IMobileDevice device in arrDevices)
            {
                NSString deviceIDValue1 = new NSString("device_id");
                if (device.DeviceInfo.Id == deviceInfo.ObjectForKey(deviceIDValue1).ToString())
                {
                    if (nMobileID == UI.MobileIdentifier.SourceMobile)
                    {
                        if (currentmodelType == UI.TransMode.DeviceToDevice ||//Device To Device Mode
                            currentmodelType == UI.TransMode.BackupRestore) //Backup & Restore Mode
                        {
                            ResetTransInfo(false);// Reset Trans Info
                            if (currentmodelType == UI.TransMode.BackupRestore)
                            {
                                // In backup mode the destination is a backup-file device derived
                                // from the chosen phone, created before the source is assigned.
                                // The following load therefore sees both sides of the pair.
                                currentDstController.Device = BackupFileManager.CreateDevice(device);
                            }
                            currentSrcController.Device = device;
                            LoadControllerTransInfo();
                            CreateItunesBackup(currentDstController.Device, currentSrcController.Device);
                        }
                        else if (currentmodelType == UI.TransMode.DataErasure)
                        {
                            ResetTransInfo(false);
                            currentSrcController.Device = device;
                            LoadControllerTransInfo();
                            CreateItunesBackup(currentDstController.Device, currentSrcController.Device);
                        }
                        else// not the mode supported
                        {
                            Console.WriteLine("===error device source");
                        }
                    }
                    else if (currentmodelType == UI.TransMode.DeviceToDevice || currentmodelType == UI.TransMode.RestoreFromBackup)
                    {
                        // Unlike a source change, picking a destination does not reset statistics
                        // first. The load below recomputes them against the new destination.
                        currentDstController.Device = device;
                        LoadControllerTransInfo();
                        CreateItunesBackup(currentDstController.Device, currentSrcController.Device);
                    }
                    else// not the mode supported
                    {
                        Console.WriteLine("===error device destination");
                    }
                }
            }
        }

        /// <summary>
        /// Lists the connected devices the user can still pick, as dictionaries with device_name
        /// and device_id, and returns null when no mode is set. For example, in device-to-device
        /// mode with A as source, B as destination and C also connected, only C is returned.
        /// </summary>
        public NSArray getOtherDevice()
        {
            if (currentmodelType != UI.TransMode.NotSpecified)//防止离开页面后，用户未改变模式情况下，继续检测，检测到新设备和事件
            {
                 IMobileDevice[] arrDevices = DeviceManager.Devices.ToArray();
                 var mArray = new NSMutableArray();
                 foreach (var device in arrDevices)
                 {
                     if (currentmodelType == MobileTrans.UI.TransMode.DeviceToDevice)
                    {
                        if (currentSrcController.Device == device)
                        {
                            continue;
                        }
                        if (currentDstController.Device == device)
                        {
                            continue;
                        }
                    }
                     else if (currentmodelType == MobileTrans.UI.TransMode.BackupRestore ||
                               currentmodelType == MobileTrans.UI.TransMode.DataErasure)
                    {
                        if(currentSrcController.Device == device)
                        {
                            continue;
                        }
                    }
                     else if (currentmodelType == MobileTrans.UI.TransMode.RestoreFromBackup)
                    {//restore from backup doesn't care about the source
                        // The source in this mode is a backup, so only the destination phone is
                        // excluded.
                        if (currentDstController.Device == device)
                        {
                            continue;
                        }
                    }

                    // These key names must match what DeviceSelectChanged reads back, which is the
                    // device_id key.
                    object[] nsobjs = { device.DeviceInfo.DisplayName, device.DeviceInfo.Id };
                    object[] nskeys = { "device_name", "device_id" };
                    mArray.Add(NSDictionary.FromObjectsAndKeys(nsobjs, nskeys));
                }
                return mArray;
            }

            return null;
        }


        public void AddBlackBerryBackupSearchPath(NSString searchPath)
        {
            // The explicit NSString-to-string conversion hands the restore control a managed path
            // for its add-path handler.
            deviceController3.btnAddFilePath_Click((string)searchPath);
        }

        public void DeleteBackupFile(NSDictionary deleteFile)
        {
            // Deleting a backup can remove the current selection, so the start button is
            // re-evaluated afterwards.
            deviceController3.tsMenuDelete_Click(deleteFile);

            RefreshStartCopyState();
        }

        public void ChangeiTunesMusicSelects(NSArray selects)
        {
            deviceController3.PlayListItemCheckEvent(selects);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Turns the USB notifier dictionary into a managed dictionary of strings. It skips keys
        /// whose text is empty or throws a NullReferenceException, and on a duplicate key it keeps
        /// the first value. The AltInterfaces key holds an array of dictionaries, which is
        /// converted recursively into a list, so nested values follow the same rules.
        /// </summary>
        public Dictionary<string, object> getDictionaryFromNSDictionary(NSDictionary usbDeviceInfo)
        {
            Dictionary<string, object> returnResult = new Dictionary<string, object>();
            foreach (var item in usbDeviceInfo.Keys)
            {
                string strkey = string.Empty;
                try
                {
                    strkey = item.ToString();
                }
                catch (System.NullReferenceException)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(strkey))
                {
                    continue;
                }
                // For example, an AltInterfaces array of two dictionaries becomes a List holding
                // two converted dictionaries under the same key. The loop then continues without
                // the generic conversion below.
                if (strkey.CompareTo("com.apple.driver.AppleUSBDeviceMux.AltInterfaces") == 0)
                {
                    NSArray arrayItem = (NSArray)usbDeviceInfo.ObjectForKey(new NSString("com.apple.driver.AppleUSBDeviceMux.AltInterfaces"));
                    NSDictionary[] nsItems = NSArray.FromArray<NSDictionary>(arrayItem);
                    List<Dictionary<string, object>> dicUsbNotifierAltInterfaces = new List<Dictionary<string, object>>();
                    foreach (var ifitem in nsItems)
                    {
                        Dictionary<string, object> dicItemValue = getDictionaryFromNSDictionary(ifitem);
                        dicUsbNotifierAltInterfaces.Add(dicItemValue);
                    }
                    if (!returnResult.ContainsKey(strkey))
                    {
                        returnResult.Add(strkey, dicUsbNotifierAltInterfaces);
                    }
                    continue;
                }
                NSObject varObjValue = usbDeviceInfo.ObjectForKey(item);
                object varValue = null;
                // Numbers are recognized by the Objective-C runtime class name and stored as their
                // StringValue. Values whose runtime class has any other name are stored as the
                // text that ToString returns.
                if (new MonoMac.ObjCRuntime.Class(varObjValue.ClassHandle).Name.CompareTo("__NSCFNumber") == 0)
                {
                    var objVale = (NSNumber)varObjValue;
                    varValue = objVale.StringValue;
                }
                else
                {
                    varValue = usbDeviceInfo.ObjectForKey(item).ToString();
                }
                if (!returnResult.ContainsKey(strkey))
                {
                    returnResult.Add(strkey, varValue);
                }
            }
            return returnResult;
        }

        /// <summary>
        /// Handles each USB connect event. It starts the listener host and DeviceListenerUtils
        /// (failures are only logged), reads the serial number, product name, connection index and
        /// the vendor and product ids, caches the converted dictionary in
        /// DeviceHelper.allDeviceInfoDic under the serial, and reports the arrival to
        /// DeviceManager.
        /// </summary>
        public void usbNotifierConnectCallback(NSDictionary usbDeviceInfo)
        {
            try
            {
                // start the listener service before devices are handled
                var service = UsbListenerHost.Instance();
                bool result = service.InitAndStart();
                bool startResult = DeviceListenerUtils.Start();
            }
            catch (Exception exception)
            {
                Loger.WriteLine(ResourceStringTable.ReadEncodedString(1839) + exception.ToString(), LogerLevel.Error);
            }

            string UsbNotifierSN = null;
            string deviceName = null;
            string connectIndex1 = null;
            string devicesType = null;
            string adeType = null;
            Dictionary<string, object> dicMobileUsbNotifierInfo = null;

            // A missing key makes ToString throw. Every field not read by then stays null, and the
            // exception is logged instead of stopping the callback.
            try
            {
                UsbNotifierSN = usbDeviceInfo.ObjectForKey(new NSString("USB Serial Number")).ToString();
                deviceName = usbDeviceInfo.ObjectForKey(new NSString("USB Product Name")).ToString();
                connectIndex1 = usbDeviceInfo.ObjectForKey(new NSString("USB Connection Index")).ToString();
                devicesType = usbDeviceInfo.ObjectForKey(new NSString("idVendor")).ToString();
                adeType = usbDeviceInfo.ObjectForKey(new NSString("idProduct")).ToString();
                dicMobileUsbNotifierInfo = getDictionaryFromNSDictionary(usbDeviceInfo);
            }
            catch (Exception exp)
            {
                Loger.WriteLine(ResourceStringTable.ReadEncodedString(2021) + exp.ToString(), LogerLevel.Error);
            }

            // The old entry for this serial is removed before adding, so a reconnect replaces
            // stale data instead of Add throwing on a duplicate key.
            if (!string.IsNullOrEmpty(UsbNotifierSN))
            {
                if (DeviceHelper.allDeviceInfoDic.ContainsKey(UsbNotifierSN))
                {
                    bool boldKeyRemoveSucess = DeviceHelper.allDeviceInfoDic.Remove(UsbNotifierSN);
                }
            }
            // The entry is re-added only when both the serial and the converted dictionary exist.
            // If conversion failed, the previous entry is still gone and no new one takes its
            // place.
            if (!string.IsNullOrEmpty(UsbNotifierSN) && dicMobileUsbNotifierInfo != null)
            {
                DeviceHelper.allDeviceInfoDic.Add(UsbNotifierSN, dicMobileUsbNotifierInfo);
            }
            try
            {
                // Vendor id and product id are parsed as integers; a non-numeric value throws
                // and is only logged.
                ZALRELIN.DeviceManagement.DeviceManager.OnDeviceArrival(UsbNotifierSN, "UsbNotifierCallback", Int32.Parse(adeType), Int32.Parse(devicesType), connectIndex1, true);
                // The product id (adeType) is passed before the vendor id (devicesType), and the
                // final true marks an arrival.
                Console.Write("ConnectName:" + deviceName + ResourceStringTable.ReadEncodedString(2142));
            }
            catch (Exception exp)
            {
                Loger.WriteLine(ResourceStringTable.ReadEncodedString(2161) + exp.ToString(), LogerLevel.Error);
            }
        }

        /// <summary>
        /// Reads the same five fields as the connect callback, but leaves the cache in DeviceHelper
        /// untouched. It reports the device to the same OnDeviceArrival entry point with false as
        /// the last argument.
        /// </summary>
        public void usbNotifierDisConnectCallback(NSDictionary usbDeviceInfo)
        {

            string UsbNotifierSN = null;
            string deviceName = null;
            string connectIndex1 = null;
            string devicesType = null;
            string adeType = null;
            try
            {
                UsbNotifierSN = usbDeviceInfo.ObjectForKey(new NSString("USB Serial Number")).ToString();
                deviceName = usbDeviceInfo.ObjectForKey(new NSString("USB Product Name")).ToString();
                connectIndex1 = usbDeviceInfo.ObjectForKey(new NSString("USB Connection Index")).ToString();
                devicesType = usbDeviceInfo.ObjectForKey(new NSString("idVendor")).ToString();
                adeType = usbDeviceInfo.ObjectForKey(new NSString("idProduct")).ToString();
            }
            catch (Exception exp)
            {
                Loger.WriteLine(ResourceStringTable.ReadEncodedString(2234) + exp.ToString(), LogerLevel.Error);
            }
            try
            {
                ZALRELIN.DeviceManagement.DeviceManager.OnDeviceArrival(UsbNotifierSN, "UsbNotifierCallback", Int32.Parse(adeType), Int32.Parse(devicesType), connectIndex1, false);
                Console.Write("ConnectName:" + deviceName + ResourceStringTable.ReadEncodedString(2337));
            }
            catch (Exception exp)
            {
                Loger.WriteLine(ResourceStringTable.ReadEncodedString(2356) + exp.ToString(), LogerLevel.Error);
            }
        }

        /// <summary>
        /// Devices already in the source or destination slot are ignored. Every other inserted
        /// device is placed by EjectDevice on a thread-pool thread instead of on the thread that
        /// raised the event.
        /// </summary>
        void DeviceInserted(IMobileDevice device)
		{
			Console.WriteLine("DeviceInserted:" + device.DeviceInfo.SerialNumber);
            if (device != currentDstController.Device)
            {
                if(device != currentSrcController.Device)
                ThreadPool.QueueUserWorkItem(new WaitCallback(EjectDevice), device);          
            }
		}
		/// <summary>
		/// Every removal is queued for EjectDeviceDisConnect without filtering. That method decides
		/// whether the removal affects the pair.
		/// </summary>
		void DeviceRemoved(IMobileDevice device)
		{
			Console.WriteLine("Device Removed");
            ThreadPool.QueueUserWorkItem(new WaitCallback(EjectDeviceDisConnect), device);
		}
        /// <summary>
        /// Places a newly inserted device into an empty slot for the current mode, re-checking the
        /// slots because they may have changed since queueing. During an active wipe, a reinserted
        /// iPhone with the same PSN is re-bound as the source, the wipe engine is repointed, and
        /// the method returns. Exceptions are swallowed.
        /// </summary>
        private void EjectDevice(object state)
        {
            var ejectDevice = state as IMobileDevice;
             if (ejectDevice != currentDstController.Device )
            {
                if(ejectDevice != currentSrcController.Device)
                    try
                    {
                        HasAlertBackup = false;
                        Console.WriteLine("EjectionDevice:" + ejectDevice.DeviceInfo.SerialNumber);
                        if (currentmodelType == UI.TransMode.DeviceToDevice)
                        {
                            // Device-to-device mode fills the destination first. For example, with
                            // both slots empty the first inserted phone becomes the destination
                            // and the second becomes the source.
                            if (currentDstController.Device == null)
                                currentDstController.Device = ejectDevice;
                            else if (currentSrcController.Device == null)
                                currentSrcController.Device = ejectDevice;
                        }
                        else if (currentmodelType == UI.TransMode.BackupRestore)
                        {
                            if (currentSrcController.Device == null)
                                currentSrcController.Device = ejectDevice;
                        }
                        else if (currentmodelType == UI.TransMode.RestoreFromBackup)
                        {
                            if (currentDstController.Device == null)
                                currentDstController.Device = ejectDevice;
                        }
                        else if (currentmodelType == UI.TransMode.DataErasure)
                        {
                            // While the wipe engine reports a wipe in progress, no new device is
                            // placed. Only the re-binding below may happen, followed by an early
                            // return that also skips the count update.
                            if (transBlockEventHandle != null && transBlockEventHandle.getDeviceisWipeState())
                            {
                                if (currentSrcController.Device != null)
                                {
                                    if (ejectDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                                    {
                                        // Connects and loads device info synchronously on this
                                        // worker thread, because the PSN comparison needs loaded
                                        // info.
                                        bool connectSucess = ejectDevice.Connect();
                                        bool bDeviceLoad = ejectDevice.DeviceInfo.Load(null, null).WaitDone();
                                        // The comparison ignores case, so for example PSN values
                                        // ABC12 and abc12 count as the same phone.
                                        if (ejectDevice.DeviceInfo.PSN.ToLower() == currentSrcController.Device.DeviceInfo.PSN.ToLower())
                                        {
                                            /*
                                             * some device will disconnect and reload, and caused secure engine fail to use this devcie, re assign the new device id
                                             */
                                            currentSrcController.Device = ejectDevice;
                                            // The parameters are set again before the connect
                                            // notification, so the wipe engine continues with the
                                            // new device object instead of the one that
                                            // disconnected.
                                            transBlockEventHandle.SEControl_setPara(ejectDevice, this.transUI, WipeLevel.Normal);
                                            transBlockEventHandle.SEControl_WipingDeviceConnect(this, EventArgs.Empty);
                                        }
                                    }
                                }
                                return;
                            }
                            if (currentSrcController.Device == null)
                                currentSrcController.Device = ejectDevice;
                        }
                        // The count is read only after placement, so the UI shows the total
                        // including the device just inserted.
                        mobileConnectCount = DeviceManager.Devices.Count;

                        Console.WriteLine("DeviceController Connect Count:{0}", mobileConnectCount);

                        if (transUI != null)
                        {
                            transUI.ChangeMobieConnectCount(mobileConnectCount);
                            transUI.ChangeFlipEnabled(mobileConnectCount > 0 ? true : false);
                        }

                    }
                    catch (Exception)
                    {
                    }
            }
        }
        /// <summary>
        /// Handles a removal. While an iPhone source is being wiped, the removal is ignored because
        /// EjectDevice re-binds the phone when it returns. Otherwise it empties the matching slot,
        /// and a removed destination also turns the clean option off. It then refreshes the count,
        /// refills slots and informs the wipe engine.
        /// </summary>
        private void EjectDeviceDisConnect(object state)
        {
            var ejectDevice = state as IMobileDevice;
            Console.WriteLine("EjectDeviceDisConnect WorkThread");
            try
            {
                // This check sits in its own try block, so a failure reading device info skips the
                // wipe test and the slot is still cleared below.
                if (currentSrcController != null && currentSrcController.Device != null)
                {
                    if (currentSrcController.Device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone &&
                        transBlockEventHandle != null && transBlockEventHandle.getDeviceisWipeState())
                    {
                        return;
                    }
                }
            }
            catch
            {
            }

            try
            {
                if (currentSrcController.Device == ejectDevice)
                {
                    currentSrcController.Device = null;
                    transItemController.Device = null;
                }
                else if (currentDstController.Device == ejectDevice)
                {
                    currentDstController.Device = null;
                    transItemController.OppositeDevice = null;
                    bClearDestination = false;
                    transUI.ChangeDestinationClearState(false);
                }
                mobileConnectCount = DeviceManager.Devices.Count;


                // Refills the emptied slot from devices still connected. For example, in
                // device-to-device mode with A, B and C connected, removing destination B lets C
                // become the destination if the destination page is on Welcome.
                AutoHostDevices();
                // The wipe engine hears about every removal once it exists, whatever the mode or
                // the device.
                if (transBlockEventHandle != null)
                {
                    transBlockEventHandle.deviceDisConnectWhenWipe();
                }

                if (transUI != null)
                {
                    transUI.ChangeMobieConnectCount(mobileConnectCount);
                    transUI.ChangeFlipEnabled(mobileConnectCount > 0 ? true : false);
                }
            }
            catch (Exception)
            {
            }
        }

        private void CreateItunesBackup(IMobileDevice destinationDevice, IMobileDevice sourceDevice)
        {
        }

        /// <summary>
        /// Places connected devices into empty slots according to the mode, touching a slot only
        /// while its page is on Welcome. Device-to-device mode skips Other-platform devices and
        /// tries the destination before the source. The other modes stop after their first
        /// placement. It also pushes the current device count to the UI first.
        /// </summary>
        public void AutoHostDevices()
        {
            IMobileDevice[] arrDevices = DeviceManager.Devices.ToArray();

            // True with three or more devices connected. Each device left over in device-to-device
            // mode is then recorded through the product client with its manufacturer and model.
            bool shouldRecommend = arrDevices.Length > 2;
            int deviceCount = 0;

            mobileConnectCount = DeviceManager.Devices.Count;

            if (transUI != null)
            {
                transUI.ChangeMobieConnectCount(mobileConnectCount);
                transUI.ChangeFlipEnabled(mobileConnectCount > 0 ? true : false);
            }

            foreach (var device in arrDevices)
            {
                if (currentmodelType == UI.TransMode.DeviceToDevice)
                {
                    if (device.DeviceInfo.OSPlatform != MobilePlatformID.Other)
                    {
                        deviceCount++;//how many mobile device count
                        if (currentDstController.CurrentPage == ConnectionPageType.Welcome)
                        {
                            // A BlackBerry is kept out of the destination while the source is
                            // empty. For example, with a BlackBerry and an iPhone connected in
                            // either order, the BlackBerry becomes the source and the iPhone the
                            // destination.
                            bool blackBerry = (currentSrcController.Device == null && device.DeviceInfo.OSPlatform == MobilePlatformID.BlackBerry);
                            if (!blackBerry)
                            {
                                if (currentSrcController.Device != device)
                                {
                                    if (currentDstController.Device == null)
                                    {
                                        currentDstController.Device = device;
                                        continue;
                                    }
                                }
                            }
                        }
                        if (currentSrcController.CurrentPage == ConnectionPageType.Welcome)
                        {
                            if (currentDstController.Device != device)
                            {
                                if (currentSrcController.Device == null)
                                {
                                    currentSrcController.Device = device;
                                    continue;
                                }
                            }
                        }
                        // Reached only by devices not newly placed in this pass, because each
                        // placement ends with continue.
                        if (shouldRecommend)
                        {
                            Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect(ResourceStringTable.ReadEncodedString(2666), device.DeviceInfo.Manufacturer + " " + device.DeviceInfo.Model);
                        }

                    }

                }
                else if (currentmodelType == UI.TransMode.RestoreFromBackup)
                {
                    if (currentDstController.CurrentPage == ConnectionPageType.Welcome && currentDstController.Device == null)
                    {
                        currentDstController.Device = device;
                        CreateItunesBackup(device, currentSrcController.Device);
                        break;
                    }
                }
                else if (currentmodelType == UI.TransMode.BackupRestore)
                {
                    if (currentSrcController.CurrentPage == ConnectionPageType.Welcome && currentSrcController.Device == null)
                    {
                        currentSrcController.Device = device;
                        CreateItunesBackup(currentDstController.Device, currentSrcController.Device);
                        break;
                    }
                }
                else if (currentmodelType == UI.TransMode.DataErasure)
                {
                    //the device that was being wiped takes precedence
                    if (device_ToWiped != null)
                    {
                        // The remembered device replaces any current source, and clearing it makes
                        // this override happen only once.
                        currentSrcController.Device = device_ToWiped;
                        device_ToWiped = null;
                        break;
                    }
                    else if (currentSrcController.CurrentPage == ConnectionPageType.Welcome)
                    {
                        if (currentSrcController.Device == null)
                        {
                            currentSrcController.Device = device;
                            CreateItunesBackup(currentDstController.Device, currentSrcController.Device);
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Forces a reload when the source has restarted since it was last loaded, and removes it
        /// from the list so the next load is normal again. It then points the item controller at
        /// the current pair and loads statistics against the destination.
        /// </summary>
        private void LoadControllerTransInfo(bool forceLoad = false)
        {
            if (errorDevice.Contains(this.currentSrcController.Device))
            {
                forceLoad = true;
                bool removed = errorDevice.Remove(this.currentSrcController.Device);
            }
            if (transItemController != null)
            {
                transItemController.Device = this.currentSrcController.Device;
                transItemController.OppositeDevice = this.currentDstController.Device;
                transItemController.LoadStatisticsInfo(this.currentDstController.Device, forceLoad);
            }
        }
        /// <summary>
        /// Reloads only the music statistics against the current destination. The item controller
        /// keeps whatever devices it already holds.
        /// </summary>
        private void LoadControllerMusicTransInfo(bool forceLoad = false)
        {
            if (transItemController != null)
            {
                transItemController.LoadMusicStatisticsInfo(this.currentDstController.Device, forceLoad);
            }
        }

        // clear the data when add or reload devices
        private void ResetTransInfo(bool restTransItems)
        {
            // The pair is set only so the reset applies to these devices, then cleared. Until the
            // next LoadControllerTransInfo the item controller holds no devices. A true argument
            // also resets the item selections.
            if (transItemController != null)
            {
                transItemController.Device = this.currentSrcController.Device;
                transItemController.OppositeDevice = this.currentDstController.Device;
                transItemController.ResetStatisticsInfo(restTransItems);
                transItemController.Device = null;
                transItemController.OppositeDevice = null;
                Loger.WriteLine("ResetTransInfo", LogerLevel.Error); 
            }
        }

        /// <summary>
        /// Reads a dictionary from a path in the string table and takes a version value from it. It
        /// returns true only when that version parses and is at least the minimum. A missing file
        /// or key, or an unparsable version, returns false. System.Version compares component by
        /// component, so 9.0 ranks below 10.0.
        /// </summary>
        public bool CheckItunesVersionNotLower()
        {
            bool result = false;
            try
            {
                NSDictionary iTunesInfo = new NSDictionary(ResourceStringTable.ReadEncodedString(2728));
                string currentVersion = iTunesInfo.ObjectForKey(new NSString(ResourceStringTable.ReadEncodedString(2823))).ToString();
                Version minVersion = new Version(ResourceStringTable.ReadEncodedString(2854));
                Version installedVersion = new Version(currentVersion);
                if (installedVersion >= minVersion)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// The start button needs loaded statistics, both pages on Info and at least one item to
        /// copy. If any of these is missing, the button is disabled and no alert is considered.
        /// </summary>
        private void RefreshStartCopyState()
        {
            bool canCopy = transItemController.StatLoaded && (currentSrcController.CurrentPage == ConnectionPageType.Info && currentDstController.CurrentPage == ConnectionPageType.Info);
            if (canCopy)
            {
                bool haveCopy = transItemController.HaveCopy;
                canCopy &= haveCopy;
            }
            if (transUI != null)
            {
                transUI.ChangeStartCopyEnabled(canCopy);
                if (canCopy && currentDstController != null)
                {
                    if (currentDstController.Device != null)
                    {
                        if (currentDstController.Device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                        {
                            // When the destination is an iPhone and the version check fails, the
                            // alert appears once. Later refreshes skip it until HasAlertBackup is
                            // re-armed.
                            if (!CheckItunesVersionNotLower() && !HasAlertBackup)
                            {
                                HasAlertBackup = true;
                                // The modal alert runs on the main thread because this refresh is
                                // also reached from worker-thread paths, such as the insert path.
                                InvokeOnMainThread(() =>
                                {
                                    NSAlert versionAlert = transUI.CommonAlert(UI.TransferAlertID.ICHINE);
                                    int result = versionAlert.RunModal();
                                });
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Device Controller Events
        /// <summary>
        /// When the source slot empties, the statistics are cleared but the item selections are
        /// kept, since false is passed.
        /// </summary>
        private void device_Changed(object sender, EventArgs e)
        {
            if (currentSrcController.Device == null)
            {
                ResetTransInfo(false);
            }
        }

        /// <summary>
        /// Reloads statistics on the main thread except in wipe mode, then continues on the calling
        /// thread. In backup mode the destination is rebuilt as a backup-file device from the
        /// loaded source. In wipe mode start is enabled and storage info loads asynchronously into
        /// StorageInfosLoaded.
        /// </summary>
        private void device_Loaded(object sender, EventArgs e)
        {
            InvokeOnMainThread(() =>
            {
                if (currentmodelType != UI.TransMode.DataErasure)
                {
                    LoadControllerTransInfo();
                    RefreshStartCopyState();
                }
            });

            if (currentmodelType == UI.TransMode.BackupRestore)
            {
                if (currentSrcController.Device != null)
                {
                    currentDstController.Device = BackupFileManager.CreateDevice(currentSrcController.Device);
                    CreateItunesBackup(currentDstController.Device, currentSrcController.Device);
                }
            }
            else if (currentmodelType == UI.TransMode.DataErasure)
            {
                if (currentSrcController.Device != null)
                {
                    CreateItunesBackup(currentDstController.Device, currentSrcController.Device);
                    transUI.ChangeStartCopyEnabled(true);
                    currentSrcController.Device.StorageInfos.Load(StorageInfosLoaded, null);
                }
            }
        }

        /// <summary>
        /// Shows the source's total capacity in wipe mode. For Android the external card is added
        /// only when the major version is at most 4 and the minor below 4. For example, 4.1 adds
        /// the external card, while 4.4 and 5.1 do not. Errors are swallowed.
        /// </summary>
        void StorageInfosLoaded(object sender, SyncCompletedEventArgs e)
        {
            try
            {
                if (currentmodelType == UI.TransMode.DataErasure)
                {
                    if (currentSrcController.Device != null)
                    {
                        IStorageSpaceInfos storageInfoSources = currentSrcController.Device.StorageInfos;

                        long totalSpace = storageInfoSources.Card.Total;

                        if (currentSrcController.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                        {
                            if (currentSrcController.Device.DeviceInfo.OSVersionCode.Major <= 4 &&
                            currentSrcController.Device.DeviceInfo.OSVersionCode.Minor < 4)
                            {
                                totalSpace += storageInfoSources.ExternalCard != null ? storageInfoSources.ExternalCard.Total : 0;
                            }
                        }

                        transUI.ChangeMobileTotalCapacity(UI.MobileIdentifier.SourceMobile, totalSpace);
                    }
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// The reset and refresh run on the main thread. In wipe mode, a source still present after
        /// this event also turns start off.
        /// </summary>
        private void device_DisConnected(object sender, EventArgs e)
        {
            InvokeOnMainThread(() =>
             {
                 ResetTransInfo(false);
                 RefreshStartCopyState();
             });

            if (currentmodelType == UI.TransMode.DataErasure)
            {
                if (currentSrcController.Device != null)
                {
                    transUI.ChangeStartCopyEnabled(false);
                }
            }
        }
        /// <summary>
        /// A loaded destination changes the comparison basis, so statistics are reloaded against it
        /// and the start button is re-evaluated.
        /// </summary>
        private void device_Loaded1(object sender, EventArgs e)
        {
            Console.WriteLine("=============device_Loaded destination mobile=============");
            InvokeOnMainThread(() =>
            {
                LoadControllerTransInfo();
                RefreshStartCopyState();
            });
        }
        /// <summary>
        /// In backup mode, losing the destination rebuilds it from the source phone when one is
        /// present and clears it otherwise, so the pair stays consistent.
        /// </summary>
        private void device_DisConnected1(object sender, EventArgs e)
        {
            InvokeOnMainThread(() =>
            {
                RefreshStartCopyState();
            });

            if (currentmodelType == UI.TransMode.BackupRestore)
            {//mobile to be backup disconnected 
                if (currentSrcController.Device != null)
                {
                    currentDstController.Device = BackupFileManager.CreateDevice(currentSrcController.Device);
                }
                else
                {
                    currentDstController.Device = null;
                }
            }
        }
        /// <summary>
        /// Any destination change reloads statistics on the main thread, because the counts are
        /// computed against the opposite device.
        /// </summary>
        private void device_Changed1(object sender, EventArgs e)
        {
            InvokeOnMainThread(() =>
            {
                LoadControllerTransInfo();
                RefreshStartCopyState();
            });
        }

        /// <summary>
        /// Raised by the item controller when its statistics finish loading, which is one of the
        /// conditions RefreshStartCopyState checks.
        /// </summary>
        private void device_DeviceStateLoaded(object sender, EventArgs e)
        {
            InvokeOnMainThread(() =>
            {
                RefreshStartCopyState();
            });
        }
        #endregion

        #region Notification Process

        /// <summary>
        /// Swaps source and destination, moving each handler set so the source handlers follow the
        /// new source, and relabels the two controllers' roles. It then clears selections,
        /// force-reloads statistics and turns the clean option off. It runs on a thread-pool thread
        /// queued by btnExchange_Click.
        /// </summary>
        private void Notify_UIMobileChangeFromMain(object arg)
        {
            Console.WriteLine("=============Notify_UIMobileChangeFromMain==============");
            //swap the device controllers
            IConnectionPage oldSource = this.currentSrcController;
            IConnectionPage oldDestination = this.currentDstController;
            this.currentSrcController = oldDestination;
            this.currentDstController = oldSource;

            oldSource.DeviceChanged -= device_Changed;
            oldSource.DeviceLoaded -= device_Loaded;
            oldSource.DeviceDisConnected -= device_DisConnected;
            currentSrcController.DeviceChanged += device_Changed;
            currentSrcController.DeviceLoaded += device_Loaded;
            currentSrcController.DeviceDisConnected += device_DisConnected;

            oldDestination.DeviceChanged -= device_Changed1;
            oldDestination.DeviceLoaded -= device_Loaded1;
            oldDestination.DeviceDisConnected -= device_DisConnected1;
            currentDstController.DeviceChanged += device_Changed1;
            currentDstController.DeviceLoaded += device_Loaded1;
            currentDstController.DeviceDisConnected += device_DisConnected1;

            DeviceConnectController temp = this.currentSrcController as DeviceConnectController;
            DeviceConnectController temp2 = this.currentDstController as DeviceConnectController;

            temp.deviceType = DeviceTypes.Source;
            temp2.deviceType = DeviceTypes.Destination;

            temp.RefreshUI();
            temp2.RefreshUI();

            HasAlertBackup = false;

            ResetTransInfo(true);
            LoadControllerTransInfo(true);
            RefreshStartCopyState();

            bClearDestination = false;
            transUI.ChangeDestinationClearState(bClearDestination);
        }
        #endregion

        /// <summary>
        /// Asks before enabling the clean option when any content categories are selected, and
        /// turns it on only when the sheet returns 1. With nothing selected it turns on without
        /// asking, and turning it off never asks. The UI always receives the resulting state.
        /// </summary>
        public void SetClearDestination(bool bClear)
        {
            bool bRealClear = false;
            if (bClear)
            {
                NSArray existApps = ReadAllAppsPath();
                if (existApps.Count > 0)
                {
                    string devName = this.currentDstController.Device.DeviceInfo.DisplayName;
                    NSAlert clearConfirm = transUI.ClearDataAlert(existApps, devName);
                    int result = clearConfirm.RunSheetModal(transUI.ConnectWindow);
                    if (result == 1)
                    {
                        bRealClear = true;
                    }
                }
                else
                {
                    bRealClear = bClear;
                }
            }
            bClearDestination = bRealClear;
            transUI.ChangeDestinationClearState(bRealClear);
        }
        #region call back from Call Stub functions
        /// <summary>
        /// The swap is queued to the thread pool. Notify_UIMobileChangeFromMain marshals only parts
        /// of its work to the main thread.
        /// </summary>
        public void btnExchange_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(Notify_UIMobileChangeFromMain), null);
        }
        /// <summary>
        /// The type refers to the current role, not to a fixed controller, so after a swap
        /// Destination may reconnect deviceController1.
        /// </summary>
        public void ReConnectDevice(DeviceTypes type)
        {
            if (type == DeviceTypes.Destination)
            {
                DeviceConnectController conn = this.currentDstController as DeviceConnectController;
                conn.TryConnectDevice();
            }
            else
            {
                DeviceConnectController conn = this.currentSrcController as DeviceConnectController;
                conn.TryConnectDevice();
            }
        }
        /// <summary>
        /// Cancels the pending task of the controller currently holding the given role, chosen the
        /// same way as in ReConnectDevice.
        /// </summary>
        public void CancelConnectDevice(DeviceTypes type)
        {
            if (type == DeviceTypes.Destination)
            {
                DeviceConnectController conn = this.currentDstController as DeviceConnectController;
                conn.CancelCurTask();
            }
            else
            {
                DeviceConnectController conn = this.currentSrcController as DeviceConnectController;
                conn.CancelCurTask();
            }
        }
        //set the actions affect info check state
        public void SetTransContentEnabled(UI.TransferContent content, bool enabled)
        {
            if (currentSrcController != null)
            {
                if (currentSrcController.Device != null)
                {
                    transItemController.SetTransferContentChecked(content, enabled);
                    RefreshStartCopyState();
                }
            }
        }

        /// <summary>
        /// Maps an iPhone to iOS and Android to Android. A missing device, missing info or any
        /// other platform yields Other.
        /// </summary>
        public UI.MobileSystemType GetDeviceType(MobileTrans.UI.MobileIdentifier nMobileID)
        {
            UI.MobileSystemType retErr = UI.MobileSystemType.Other;
            if (nMobileID == UI.MobileIdentifier.DestinationMobile)
            {
                if (currentDstController.Device != null)
                {
                    if (currentDstController.Device.DeviceInfo != null)
                    {
                        if (currentDstController.Device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                        {
                            return UI.MobileSystemType.iOS;
                        }
                        else if (currentDstController.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                        {
                            return UI.MobileSystemType.Android;
                        }
                    }
                }
            }

            if (nMobileID == UI.MobileIdentifier.SourceMobile)
            {
                if (currentSrcController.Device != null)
                {
                    if (currentSrcController.Device.DeviceInfo != null)
                    {
                        if (currentSrcController.Device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                        {
                            return UI.MobileSystemType.iOS;
                        }
                        else if (currentSrcController.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                        {
                            return UI.MobileSystemType.Android;
                        }
                    }
                }
            }

            return retErr;
        }
        /// <summary>
        /// A forced reload happens only when both slots hold a device. Otherwise the call does
        /// nothing.
        /// </summary>
        public void ForceReloadDevice()
        {
            if (currentSrcController.Device != null && currentDstController.Device != null)
            {
                LoadControllerTransInfo(true);
            }
        }
        /// <summary>
        /// When toIgnoreOptionsSetting is true, the destination is never cleaned. For example,
        /// btnCopy_Click passes PayState, so a LAN or trial transfer ignores a true
        /// bClearDestination.
        /// </summary>
        private TransferParam GetFormatTransferParam(bool toIgnoreOptionsSetting)
        {
            TransferParam fParam = transItemController.GetTransferParam();
            fParam.CleanBeforeTransfer = toIgnoreOptionsSetting ? false : bClearDestination;
            return fParam;
        }


        /// <summary>
        /// Uses empty names for missing devices. The caller proceeds only when the sheet returns 1.
        /// </summary>
        private int ShowCleanFunctionConfirm()
        {
            String devNmae = string.Empty;
            String devNmae2 = string.Empty;
            if (currentSrcController.Device != null)
            {
                devNmae = currentSrcController.Device.DeviceInfo.DisplayName;
            }
            if (currentDstController.Device != null)
            {
                devNmae2 = currentDstController.Device.DeviceInfo.DisplayName;
            }
            NSAlert confirmAlert = transUI.ConfirmContentAlert(devNmae, devNmae2);
            return confirmAlert.RunSheetModal(transUI.ConnectWindow);
        }
        /// <summary>
        /// Counts transfers per destination IMEI in a stored string shaped as IMEI:count entries,
        /// each followed by a bar. For example, A:2|B:1| becomes A:2|B:2| for B and A:2|B:1|C:1|
        /// for C, and an empty store becomes X:1| for device X. It skips unregistered use and
        /// backup mode.
        /// </summary>
        private void RecordPersonalTransInfo(bool registered)
        {
            if (currentmodelType != MobileTrans.UI.TransMode.BackupRestore)//a backup file as destination is not recorded
            {
                if (registered)
                {
                    IMobileDevice source = currentDstController.Device;
                    String restoreLF = LimitCommonUtil.GetDeviceInfosFromRegedit();
                    if (string.IsNullOrEmpty(restoreLF))
                    {
                        LimitCommonUtil.SetDeviceInfosFromRegedit(source.DeviceInfo.IMEI + ":" + 1 + "|");
                    }
                    else
                    {
                        String[] allLF = restoreLF.Split(new char[] { '|' });
                        var allLFSb = new StringBuilder();
                        bool bHasFind = false;
                        foreach (var item in allLF)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                var itemInfo = item.Split(new char[] { ':' });
                                if (itemInfo[0] == source.DeviceInfo.IMEI)
                                {
                                    int count = int.Parse(itemInfo[1]);
                                    count++;
                                    allLFSb.Append(itemInfo[0] + ":" + count + "|");
                                    bHasFind = true;
                                }
                                else
                                {
                                    allLFSb.Append(itemInfo[0] + ":" + itemInfo[1] + "|");
                                }
                            }
                        }
                        if (!bHasFind)
                        {
                            allLFSb.Append(source.DeviceInfo.IMEI + ":" + 1 + "|");//first info
                        }

                        LimitCommonUtil.SetDeviceInfosFromRegedit(allLFSb.ToString());

                    }
                }
            }
        }

        /// <summary>
        /// Only registered users get a wipe engine. Each call builds a new one bound to the current
        /// source at Normal level, so btnWipeData_start acts on the latest preparation.
        /// </summary>
        public void btnWipeData_prepare(object sender, EventArgs e, int nTaskID)
        {
            AppDelegate wipeApplication = NSApplication.SharedApplication.Delegate as AppDelegate;
            bool registered = wipeApplication.IsRegistered();
            if (registered)
            {
                transBlockEventHandle = new SEControl();
                transBlockEventHandle.eraseTaskID = nTaskID;
                transBlockEventHandle.SEControl_setPara(currentSrcController.Device, transUI, WipeLevel.Normal);
                transBlockEventHandle.prepareWipeData();
            }
        }

        /// <summary>
        /// Starts the wipe only when registered and after btnWipeData_prepare has created the
        /// engine. Otherwise it does nothing.
        /// </summary>
        public void btnWipeData_start(object sender, EventArgs e)
        {
            AppDelegate wipeApplication = NSApplication.SharedApplication.Delegate as AppDelegate;
            bool registered = wipeApplication.IsRegistered();
            if (registered)
            {
                if (transBlockEventHandle != null)
                {
                    transBlockEventHandle.SEControl_WipeData(this, EventArgs.Empty);
                }
            }
        }

        public void btnWipeData_stop(object sender, EventArgs e)
        {
            transBlockEventHandle.ForceClose();
        }

        /// <summary>
        /// Returns 1 when the source's IMEI does not appear, as a substring test, in the stored
        /// list and the list already has as many entries as the allowed number. In that case an
        /// alert is shown and, on a nonzero answer, a URL is opened. Otherwise it returns 0. For
        /// example, an allowance of 3 and the list A:1|B:1|C:1| block device D.
        /// </summary>
        public int getDeviceLimit()
        {
            int allowableNum = 0;
            allowableNum = transUI.TransferLimitTimes();
            string AvaliableString = LimitCommonUtil.GetDeviceInfosFromRegedit();
            if (!string.IsNullOrEmpty(AvaliableString))
            {
                if (!AvaliableString.Contains(currentSrcController.Device.DeviceInfo.IMEI))
                {
                    String[] deviceInfos = AvaliableString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (deviceInfos.Length >= allowableNum)
                    {
                        NSAlert alnum = transUI.CommonAlertWithString(UI.TransferAlertID.RELR, allowableNum.ToString());
                        if (alnum.RunModal() != 0)
                        {
                            AppUtilities.OpenUrl(ResourceStringTable.ReadEncodedString(2941));
                        }
                        return 1;
                    }
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Records backup-location details only when both devices and both directory settings
        /// exist. In backup mode it records whether the default directory equals the first backup
        /// directory, compared without case. In device-to-device mode it records whether a backup
        /// named after the source exists, whether any backup exists, or neither.
        /// </summary>
        private void CollectBackupLocationInfo()
        {
            if (currentSrcController.Device == null || currentDstController.Device == null)
            {
                return;
            }
            string defaultDirectory = ZalrelinConfig.AppConfig.Backup.DefaultDirectory;
            string backupDirectory = ZalrelinConfig.AppConfig.Backup.BackupDirectories[0];
            if (string.IsNullOrEmpty(defaultDirectory) || string.IsNullOrEmpty(backupDirectory))
            {
                return;
            }
            string locationInfo = string.Empty;
            if (currentmodelType == UI.TransMode.BackupRestore)
            {
                if (defaultDirectory.Equals(backupDirectory, StringComparison.InvariantCultureIgnoreCase))
                {
                    locationInfo = ResourceStringTable.ReadEncodedString(3467);
                }
                else
                {
                    locationInfo = ResourceStringTable.ReadEncodedString(3504);
                }
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(3539), locationInfo);
            }
            if (currentmodelType == UI.TransMode.DeviceToDevice)
            {
                locationInfo = string.Empty;
                bool bHasBackup = false;
                foreach (IBackupFileInfo fileInfo in BackupFileManager.GetFiles())
                {
                    BackupFileInfo backupFile = (BackupFileInfo)fileInfo;
                    if (!string.IsNullOrEmpty(currentSrcController.Device.DeviceInfo.DisplayName))
                    {
                        if (backupFile.Name.Contains(currentSrcController.Device.DeviceInfo.DisplayName))
                        {
                            bHasBackup = true;
                            break;
                        }
                    }
                }
                if (bHasBackup)
                {
                    locationInfo = ResourceStringTable.ReadEncodedString(3562);
                }
                else if (BackupFileManager.GetFiles().Length > 0)
                {
                    locationInfo = ResourceStringTable.ReadEncodedString(3593);
                }
                else
                {
                    locationInfo = ResourceStringTable.ReadEncodedString(3634);
                }
                if (!string.IsNullOrEmpty(locationInfo))
                {
                    Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(3667), locationInfo);
                }
            }
        }

        /// <summary>
        /// Records statistics for the transfer about to start: the platform pair, the device names
        /// with the clean flag, per-item information, the backup location and the connection mode.
        /// For a WiFi source it also records the backup file type and how long ago the last restore
        /// of the other backup type happened, then stamps the current restore time.
        /// </summary>
        private void R_DataCollectionByGARNOVO()
        {
            IMobileDevice sourceDevice = currentSrcController.Device;
            IMobileDevice destDevice = currentDstController.Device;
            if (sourceDevice != null && destDevice != null)
            {
                var source = sourceDevice.DeviceInfo.OSPlatform.ToString();
                var dest = destDevice.DeviceInfo.OSPlatform.ToString();
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(3846), String.Format(ResourceStringTable.ReadEncodedString(3861), source, dest));
                string sourceName = sourceDevice.DeviceInfo.DisplayName;
                string destName = destDevice.DeviceInfo.DisplayName;
                string appendInfo = String.Format(ResourceStringTable.ReadEncodedString(3884), sourceName, destName, (bClearDestination ? ResourceStringTable.ReadEncodedString(3915) : ResourceStringTable.ReadEncodedString(3926)));

                Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect(ResourceStringTable.ReadEncodedString(3941), appendInfo);

                transItemController.GARNOVODataCollectTransInfo(currentmodelType);


                this.CollectBackupLocationInfo();

                // A LAN destination causes the source's platform to be recorded with the source
                // tag set.
                if (destDevice.ConnectionMode == DeviceConnectionMode.LAN)
                {
                    R_DataCollectConnectMode(sourceDevice, true);
                }

                if (sourceDevice.ConnectionMode == DeviceConnectionMode.WiFi)
                {
                    R_DataCollectConnectMode(destDevice, false);
                    var sb = new StringBuilder(sourceDevice.DeviceInfo.OSPlatform.ToString()).AppendFormat("->{0}", destDevice.DeviceInfo.OSPlatform.ToString());
                    Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect(ResourceStringTable.ReadEncodedString(3971), sb.ToString());
                    string backupModeType = string.Empty;
                    // Only this WiFi branch depends on the restore control, so it returns early
                    // when that control is missing.
                    if (deviceController3 == null)
                    {
                        return;
                    }
                    switch (deviceController3.FileType)
                    {
                        case BackupFileType.BlackBerry:
                            backupModeType = ResourceStringTable.ReadEncodedString(4008);
                            break;
                        case BackupFileType.SyroMex:
                            backupModeType = ResourceStringTable.ReadEncodedString(4053);
                            break;
                        case BackupFileType.iTunesBackup:
                            backupModeType = ResourceStringTable.ReadEncodedString(4100);
                            break;
                        case BackupFileType.iTunesMusic:
                            backupModeType = ResourceStringTable.ReadEncodedString(4137);
                            break;
                        case BackupFileType.iCloud:
                            backupModeType = ResourceStringTable.ReadEncodedString(4184);
                            break;
                    }
                    if (!string.IsNullOrEmpty(backupModeType))
                    {
                        Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(4221), backupModeType);
                    }

                    if (deviceController3.FileType == BackupFileType.iTunesBackup)
                    {
                        // The stored time is reported only when it differs from the sentinel value
                        // compared here. In every case the matching time for the current type is
                        // overwritten with now.
                        if (ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesMusicTime != new DateTime(1971, 1, 1))//protect wrong time
                        {
                            CollectiTunesRestoreTime(ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesMusicTime, ResourceStringTable.ReadEncodedString(4256), new string[] {
                                ResourceStringTable.ReadEncodedString(4313),
                                ResourceStringTable.ReadEncodedString(4360),
                                ResourceStringTable.ReadEncodedString(4401)
                            });
                        }
                        ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesTime = DateTime.Now;
                    }
                    else if (deviceController3.FileType == BackupFileType.iTunesMusic)
                    {
                        if (ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesTime != new DateTime(1971, 1, 1))//protect wrong time
                        {
                            CollectiTunesRestoreTime(ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesTime, ResourceStringTable.ReadEncodedString(4452), new string[] {
                                ResourceStringTable.ReadEncodedString(4509),
                                ResourceStringTable.ReadEncodedString(4556),
                                ResourceStringTable.ReadEncodedString(4597)
                            });
                        }
                        ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesMusicTime = DateTime.Now;
                    }
                }
            }
        }
        /// <summary>
        /// Buckets the whole days elapsed since time. Less than one day picks key[0], one or two
        /// days pick key[1], and three or more pick key[2]. For example, 36 hours gives Days 1 and
        /// key[1], and a future time gives a negative count and key[0]. With fewer than three keys
        /// nothing is sent.
        /// </summary>
        public void CollectiTunesRestoreTime(DateTime time, string target, string[] key)
        {
            if (key.Length < 3)
            {
                return;
            }
            string appendInfo = string.Empty;
            int days = (DateTime.Now - time).Days;
            if (days < 1)
            {
                appendInfo = key[0];
            }
            else if (days >= 1 && days < 3)
            {
                appendInfo = key[1];
            }
            else
            {
                appendInfo = key[2];
            }
            if (!string.IsNullOrEmpty(appendInfo))
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(target, appendInfo);
            }
        }
        /// <summary>
        /// The flag chooses the source or destination tag set. Only Android and iPhone produce a
        /// value, so other platforms leave mobileInfo empty and nothing is recorded.
        /// </summary>
        private void R_DataCollectConnectMode(IMobileDevice device1, bool source)
        {
            string tagname = string.Empty;
            string mobileInfo = string.Empty;
            if (source)
            {
                tagname = ResourceStringTable.ReadEncodedString(3702);
                if (device1.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    mobileInfo = ResourceStringTable.ReadEncodedString(3721);
                }
                else if (device1.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                {
                    mobileInfo = ResourceStringTable.ReadEncodedString(3750);
                }
            }
            else
            {
                tagname = ResourceStringTable.ReadEncodedString(3771);
                if (device1.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    mobileInfo = ResourceStringTable.ReadEncodedString(3792);
                }
                else if (device1.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                {
                    mobileInfo = ResourceStringTable.ReadEncodedString(3823);
                }
            }
            if (!string.IsNullOrEmpty(tagname) && !string.IsNullOrEmpty(mobileInfo))
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(tagname, mobileInfo);
            }
        }

        /// <summary>
        /// Loads contacts synchronously if they are not loaded yet, then lists up to five names
        /// when singleContent is true and none otherwise. For example, 3 contacts give 3 entries
        /// and 12 give 5. A name falls back to the first phone number, then to the first email.
        /// </summary>
        private NSArray GetSelectContentItems(IMobileDevice device, bool singleContent)
        {
            NSMutableArray arrItems = new NSMutableArray();
            if (device.ContactManager == null)
                return arrItems;
            if (device.ContactManager.SyncState != ZALRELIN.Device.SyncState.Loaded)
            {
                IAsyncTask task = device.ContactManager.Load(null, null);
                task.WaitDone();
            }

            // Zero when contacts cannot be copied, so the trial sheet then lists nothing and
            // btnCopy_Click's item group count becomes 0.
            int BigCount = singleContent ? 5 : 0;
            int maxCount = device.ContactManager.Contacts.Count < BigCount ? device.ContactManager.Contacts.Count : BigCount;

            for (int i = 0; i < maxCount; i++)
            {
                IContact m_contact = device.ContactManager.Contacts[i];
                string strName = m_contact.FullName;
                if (string.IsNullOrEmpty(strName))
                {
                    if (m_contact.PhoneNumbers.Count > 0)
                    {
                        strName = m_contact.PhoneNumbers[0].Value;
                    }
                    else if (m_contact.Emails.Count > 0)
                    {
                        strName = m_contact.Emails[0].Value;
                    }
                }
                arrItems.Add(new NSString(strName));
            }

            return arrItems;
        }
        /// <summary>
        /// Adds one fixed numeric code, as a string, for each content category enabled in the
        /// transfer parameters. SetClearDestination only uses the array's count and passes it to
        /// the confirmation alert.
        /// </summary>
        private NSArray ReadAllAppsPath()
        {
            TransferParam fParam = GetFormatTransferParam(false);
            var mArray = new NSMutableArray();
            if (fParam.AppNeedTransfer)
            {
                mArray.Add(new NSString(string.Format("{0}", 8)));
            }
            if (fParam.CallLogNeedTransfer)
            {
                mArray.Add(new NSString(string.Format("{0}", 4)));
            }
            if (fParam.ContactNeedTransfer)
            {
                mArray.Add(new NSString(string.Format("{0}", 1)));
            }
            if (fParam.CalendarNeedTransfer)
            {
                mArray.Add(new NSString(string.Format("{0}", 128)));
            }
            if (fParam.MusicNeedTransfer)
            {
                mArray.Add(new NSString(string.Format("{0}", 32)));
            }
            if (fParam.PhotoNeedTransfer)
            {
                mArray.Add(new NSString(string.Format("{0}", 16)));
            }
            if (fParam.SMSNeedTransfer)
            {
                mArray.Add(new NSString(string.Format("{0}", 2)));
            }
            if (fParam.VideoNeedTransfer)
            {
                mArray.Add(new NSString(string.Format("{0}", 64)));
            }
            return mArray;
        }
        #endregion
        #region device check more than two

        /// <summary>
        /// Handles a double-click on the more-than-two-phones label by asking the current
        /// destination controller to switch devices.
        /// </summary>
        public void lbMorethanTwoPhone_DoubleClick(object sender, EventArgs e)
        {
            device_to_double_click(currentDstController, e);
        }

        /// <summary>
        /// Acts only when more than two devices are connected. The controller picks another device,
        /// excluding the current source and destination.
        /// </summary>
        private void device_to_double_click(object sender, EventArgs e)
        {
            int deviceCount = DeviceManager.Devices.Count;
            if (deviceCount > 2)
            {
                DeviceConnectController device_cc = (DeviceConnectController)sender;
                device_cc.SwitchToAnotherDevice(currentSrcController.Device, currentDstController.Device);
            }
        }
        private void device_to_double_click_real(object sender, EventArgs e)
        {
            LoadControllerTransInfo(true);
        }
        #endregion

        private bool CheckDeviceiOSConnectToPCWithoutMediaWarn(IMobileDevice iPhone)
        {
            if (iPhone.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
            {
                if ((int)iPhone.DeviceInfo.ExpectInterfaceStatus == -1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The sender is the close notification, and its Object is the closing window. The trial
        /// window ends its sheet with the UI's status code, tip windows end their sheet plainly,
        /// and closing the main connect window terminates the application.
        /// </summary>
        public void ModalWindowWillClose(object sender, EventArgs e)
        {
            MonoMac.Foundation.NSNotification notification = sender as MonoMac.Foundation.NSNotification;
            MonoMac.AppKit.NSWindow ModalWindow = notification.Object as MonoMac.AppKit.NSWindow;
            if (ModalWindow == trialRegWnd)
            {
                NSApplication.SharedApplication.EndSheet(ModalWindow, transUI.TrialLimitWindowStatusCode());

            }
            else if (ModalWindow == transUI.AndroidAuthorizeTipWindow ||
                    ModalWindow == transUI.AndroidRecommendationWindow ||
                    ModalWindow == transUI.iOSRecommendationWindow ||
                    ModalWindow == transUI.USBDebugTipWindow ||
                    ModalWindow == transUI.AndroidReconnectTipWindow ||
                    ModalWindow == transUI.LGPTPWindow)
            {
                NSApplication.SharedApplication.EndSheet(ModalWindow);
            }
            else if (ModalWindow == transUI.ConnectWindow)
            {
                NSApplication.SharedApplication.Terminate(this);
            }
        }

        #region PopuMsg
        /// <summary>
        /// Starts a transfer. In backup mode it aborts when the last backup directory is set but
        /// missing, then records statistics. An unregistered, non-LAN user sees the trial-limit
        /// sheet, and the flow stops when nothing is selected. Except in backup mode it checks the
        /// device limit, confirms cleaning if enabled, runs the TransferController, records the
        /// destination count and offers registration.
        /// </summary>
        public void btnCopy_Click(object sender, EventArgs e)
        {
            if (currentmodelType == UI.TransMode.BackupRestore)
            {
                string latestDir = ZalrelinConfig.AppConfig.Backup.LastestDiretory;
                if (!string.IsNullOrEmpty(latestDir) && !AppUtilities.IsExistDirectory(latestDir))
                {
                    return;
                }
            }

            R_DataCollectionByGARNOVO();
            bool TransferState = true;//device transfer 
            bool PayState = true;
            bool CanTransfer = false;
            // int.MaxValue means no limit on item groups. A trial sets it to the number of contact
            // names shown in the sheet.
            int ItemGroupCount = int.MaxValue;

            AppDelegate copyApplication = (AppDelegate)NSApplication.SharedApplication.Delegate;
            copyApplication.SetRegisterPlace(FunctionOrderFrontPlace.CopyPlace);
            copyApplication.SetBuyPlace(FunctionOrderFrontPlace.CopyPlace);

            TransferState = copyApplication.IsRegistered();
            var ConnectTypeIsLan = currentDstController.Device.ConnectionMode == DeviceConnectionMode.LAN;
            // A LAN destination counts as paid whatever the registration state, which also
            // disables cleaning through GetFormatTransferParam.
            PayState = ConnectTypeIsLan;

            if (TransferState == false && !ConnectTypeIsLan)
            {
                NSArray deleteItems = GetSelectContentItems(this.currentSrcController.Device, transItemController.CanCopyContacts);
                ItemGroupCount = (int)deleteItems.Count;
                this.transUI.InitializeTrialLimit(deleteItems);
                this.trialRegWnd = this.transUI.TrialLimitWindow;
                this.trialRegWnd.WillClose += this.ModalWindowWillClose;

                TransferUIUtil.SharedInstance().DocWindow = this.transUI.ConnectWindow;

                // After the sheet, registration is checked again. Registering removes the item
                // limit, while a return of 1 without registering accepts the trial and marks it as
                // paid.
                int modalReturn = TransferUIUtil.SharedInstance().ShowWindowSheetForrespond(this.trialRegWnd);
                TransferState = copyApplication.IsRegistered();
                if (TransferState == true)
                {
                    ItemGroupCount = int.MaxValue;
                }
                else if (modalReturn == 1)
                {
                    bLatestTryTrial = true;
                    PayState = true;
                }
                Console.WriteLine("==========[trialRegWindow]  modalReturn:{0}, PayState:{1}, TransferState:{2}", modalReturn, PayState, TransferState);
                this.trialRegWnd = null;
            }
            if (!transItemController.HaveCopy)
            {
                Console.WriteLine("have no copy item");
                return;//to protect no item to copy
            }
            if ((TransferState || PayState))
            {
                if (this.currentmodelType != UI.TransMode.BackupRestore)
                {
                    int allowableNum = 0;
                    allowableNum = this.transUI.TransferLimitTimes();

                    // A stored business email equal to the registration email, together with a
                    // configured device number, replaces the UI's allowance with that parsed
                    // number.
                    string bemail = LimitCommonUtil.GetBusinessEmailFromRegedit();
                    string DLNum = ZalrelinConfigAppResource.AppConfigAppResource.System.BusinesslimitDeviceNum;
                    if (!string.IsNullOrEmpty(bemail) && (!string.IsNullOrEmpty(DLNum)))
                    {
                        Console.WriteLine("=(DeviceLimitNum:{0}==Email:{1})===", DLNum, bemail);
                    }
                    if (!string.IsNullOrEmpty(bemail))
                    {
                        if (bemail.Equals(copyApplication.RegEmmail()))
                        {
                            if (!string.IsNullOrEmpty(DLNum))
                            {
                                allowableNum = int.Parse(DLNum);
                                Console.WriteLine("=(DeviceLimitNum，now limit num:{0}==Email:{1}===)", DLNum, bemail);
                            }
                        }
                    }
                    string AvaliableString = LimitCommonUtil.GetDeviceInfosFromRegedit();
                    // Applies only to a destination whose IMEI is not already stored. For example,
                    // with an allowance of 5, four stored entries show a warning where a nonzero
                    // answer opens the URL and stops, while five or more show the block alert and
                    // always stop.
                    if (!string.IsNullOrEmpty(AvaliableString))
                    {
                        if (!AvaliableString.Contains(this.currentDstController.Device.DeviceInfo.IMEI))
                        {
                            String[] deviceInfos = AvaliableString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            if (deviceInfos.Length == (allowableNum - 1))
                            {
                                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(3391), ResourceStringTable.ReadEncodedString(3391));
                                NSAlert alnum = transUI.CommonAlertWithString(UI.TransferAlertID.RELM, allowableNum.ToString());
                                if (alnum.RunModal() != 0)
                                {
                                    Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(3426), ResourceStringTable.ReadEncodedString(3426));
                                    AppUtilities.OpenUrl(ResourceStringTable.ReadEncodedString(2941));
                                    return;
                                }
                            }
                            if (deviceInfos.Length >= allowableNum)
                            {
                                NSAlert alnum = transUI.CommonAlertWithString(UI.TransferAlertID.RELR, allowableNum.ToString());
                                if (alnum.RunModal() != 0)
                                {
                                    Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(3426), ResourceStringTable.ReadEncodedString(3426));
                                    AppUtilities.OpenUrl(ResourceStringTable.ReadEncodedString(2941));
                                }
                                return;
                            }
                        }
                    }
                }

                int userChoose = 1;
                // Starts at 1 so the transfer proceeds when cleaning is off. With cleaning on, the
                // confirmation sheet's answer decides.
                if (bClearDestination)
                {
                    userChoose = ShowCleanFunctionConfirm();
                }
                if (userChoose == 1)
                {
					// Removing before adding keeps repeated transfers from attaching the restart
					// handler to the same device more than once.
					this.currentDstController.Device.Shutdowning -= WipingDeviceShutdowning;
                    this.currentDstController.Device.Shutdowning += WipingDeviceShutdowning;
                    if (transferController != null)
                    {
                        transferController = null;
                    }
                    // The destination comes first in this constructor call and the source second.
                    // Passing PayState as the ignore flag disables cleaning for paid LAN or trial
                    // runs.
                    transferController = new TransferController(this.currentDstController.Device, this.currentSrcController.Device,
                                                                               GetFormatTransferParam(PayState), ItemGroupCount, transUI);
                    int bStartTranfer = transferController.StartTransfer();
                    // A return value of 1 means the transfer started. Only then is the destination
                    // count recorded and a recommendation type derived, checking the destination
                    // platform before the source.
                    if (bStartTranfer == 1)
                    {
                        IMobileDevice mobile, mobileTar;
                        try
                        {
                            mobile = this.currentSrcController.Device;
                            mobileTar = this.currentDstController.Device;
                        }
                        catch
                        {
                            mobile = null;
                            mobileTar = null;
                        }
                        if (mobileTar != null)
                        {
                            RecordPersonalTransInfo(TransferState);
                        }

                        if (mobile != null && mobileTar != null)
                        {
                            RecommendType recommendType = RecommendType.None;
                            var SourceOSPlatform = mobile.DeviceInfo.OSPlatform;
                            var destOSPlatform = mobileTar.DeviceInfo.OSPlatform;

                            if (destOSPlatform == MobilePlatformID.iPhone)
                            {
                                recommendType = RecommendType.iOS;
                            }
                            else if (destOSPlatform == MobilePlatformID.Android)
                            {
                                recommendType = RecommendType.Android;
                            }
                            else if (SourceOSPlatform == MobilePlatformID.iPhone)
                            {
                                recommendType = RecommendType.iOS;
                            }
                            else if (SourceOSPlatform == MobilePlatformID.Android)
                            {
                                recommendType = RecommendType.Android;
                            }
                            if (!TransferState || recommendType != RecommendType.None)
                            {
                                // The registration sheet is shown only to unregistered users and
                                // only while CanTransfer is false. Both placement settings are
                                // first switched back to the normal place.
                                if (!TransferState && !CanTransfer)// trial has ended, offer registration
                                {
                                    copyApplication.SetRegisterPlace(FunctionOrderFrontPlace.NormalPlace);
                                    copyApplication.SetBuyPlace(FunctionOrderFrontPlace.NormalPlace);
                                    copyApplication.Register.ShowRegisterSheet(transUI.ConnectWindow);
                                }
                            }
                        }
                    }
					if (currentDstController.Device != null)
					{
						// A LAN destination is disconnected after the start attempt. If the start
						// failed, the file at its Address is deleted, and with no source the UI
						// states are posted asynchronously to the main thread.
						if (currentDstController.Device.ConnectionMode == DeviceConnectionMode.LAN)
						{
                            var tempFile = currentDstController.Device.Address;
                            var tempBDCCode= currentDstController.Device.DisConnect();
                            if (bStartTranfer != 1)
                            {
                                File.Delete(tempFile);
                                if (currentSrcController.Device == null)
                                {                                   
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        transUI.ChangeMobileState(UI.MobileIdentifier.DestinationMobile, UI.MobileState.State_Connecting);
                                        transUI.ChangeMobileState(UI.MobileIdentifier.SourceMobile, UI.MobileState.State_DisConnected);
                                    });
                                }
                            }
						}
					}
                    // When set, the source is remembered and the UI switches to wipe mode, where
                    // AutoHostDevices places that device first.
                    if (CanTransfer)
                    {
                        device_ToWiped = currentSrcController.Device;
                        transUI.modeChanged(UI.TransMode.DataErasure);
                    }
                    else
                    {
                        device_ToWiped = null;
                    }
                }
			}
        }
        /// <summary>
        /// A destination that announces a restart which is not cancelled is added to errorDevice
        /// once. A later load with that device as the source is then forced to reload.
        /// </summary>
        void WipingDeviceShutdowning(object sender, DeviceShutdowningEventArgs e)
		{
			if (e.Kind == DeviceShutdownKind.Restart)
			{
				if (!e.Cancel)
                {
                    if (!errorDevice.Contains(sender as IMobileDevice))
                    {
                        errorDevice.Add(sender as IMobileDevice);
                    }
				}
			}
		}
		#endregion

        /// <summary>
        /// While a transfer is working, the state is set to pending and the user is asked to
        /// confirm. On 1, if the transfer has not completed meanwhile, it is aborted and the
        /// controller dropped, and otherwise the state becomes done. When no transfer is working,
        /// the transfer window simply closes.
        /// </summary>
        public void StopTransfer()
		{
			if (this.transferController != null && transferController.CurrentState == TransferWorkState.Working)
			{
				transUI.SetTranferState(UI.TransferState.Transfer_Pending);
				NSAlert alttng = transUI.CommonAlert(UI.TransferAlertID.CEL);
				int Confirmed = alttng.RunModal();
				if (Confirmed == 1 && transferController.CurrentState != TransferWorkState.Completed)
				{
					transUI.SetTranferState(UI.TransferState.Transfer_Abort);
					transferController.CancelTransfer();
					transferController = null;
				}
				else
				{
					transUI.SetTranferState(UI.TransferState.Transfer_Done);
				}
			}
			else
			{
				transUI.TransferWindow.Close();
			}
        }

        /// <summary>
        /// Runs the window modally and blocks until it ends. If the trial sheet is still open and
        /// the user has registered meanwhile, closing it triggers ModalWindowWillClose, which ends
        /// that sheet.
        /// </summary>
        public void ShowTrialRegistWindow(MonoMac.AppKit.NSWindow registWnd)
        {
            int response = NSApplication.SharedApplication.RunModalForWindow(registWnd);
            AppDelegate copyApplication1 = (AppDelegate)NSApplication.SharedApplication.Delegate;
            if (this.trialRegWnd != null)
            {
                if (copyApplication1.IsRegistered())
                {
                    this.trialRegWnd.Close();
                }
            }
        }


        #region share interface

        private void ShowRecommendation(RecommendType type)
        {
            if (type == RecommendType.None)
            {
                return;
            }
            NSWindow storedInstance = null;

            if (type == RecommendType.Android)
            {
                storedInstance = transUI.AndroidRecommendationWindow;

            }
            else if (type == RecommendType.iOS)
            {
                storedInstance = transUI.iOSRecommendationWindow;
            }
            if (storedInstance != null)
            {
                TransferUIUtil.SharedInstance().DocWindow = transUI.ConnectWindow;
                TransferUIUtil.SharedInstance().ShowWindowSelector(storedInstance);
            }
        }
        #endregion

        #region restore delegate

        /// <summary>
        /// Marks the music statistics of the restore device's item list as not updated before the
        /// playlist selection changes. Nothing happens when the item controller has no list for
        /// that device.
        /// </summary>
        public void SelectedPlaylistItemWillChange(RestoreControl ctl)
        {
            TransferItemList itemList = transItemController.getTransferItemListByDevice(ctl.Device);
            if (itemList != null)
            {
                itemList.StMusic.ItemUpdateState = UpdateState.None;
            }
        }

        /// <summary>
        /// Stores the new selected track count and shows the selected size, formatted by
        /// AppUtilities.FormatSize with a base of 1000. The size is shown even when no item list
        /// exists for the device.
        /// </summary>
        public void SelectedPlaylistItemDidChange(RestoreControl ctl, int count, long size)
        {
            TransferItemList itemList = transItemController.getTransferItemListByDevice(ctl.Device);
            if (itemList != null)
            {
                itemList.StMusic.TotalCount = count;
            }
            transUI.SetiTunesMusicSelectSize(AppUtilities.FormatSize(size, 1000L));
        }

        /// <summary>
        /// Like the will-change callback, it marks music statistics as not updated before the
        /// restore control resets them.
        /// </summary>
        public void MusicStateWillReset(RestoreControl ctl)
        {
            TransferItemList itemList = transItemController.getTransferItemListByDevice(ctl.Device);
            if (itemList != null)
            {
                itemList.StMusic.ItemUpdateState = UpdateState.None;
            }
        }

        public void MusicStateDidReset(RestoreControl ctl)
        {
        }

        /// <summary>
        /// Only BlackBerry and iTunes backups have an encrypted-backup alert. Other types show
        /// nothing.
        /// </summary>
        public void ShowBackupFileEncryptedAlert(RestoreControl ctl, BackupFileType type)
        {
            if (type == BackupFileType.BlackBerry)
            {
                NSAlert blackBerryAlert = transUI.CommonAlert(UI.TransferAlertID.RBE);
                int result = blackBerryAlert.RunModal();
            }
            if (type == BackupFileType.iTunesBackup)
            {
                NSAlert iTunesAlert = transUI.CommonAlert(UI.TransferAlertID.RBITE);
                iTunesAlert.RunModal();
            }
        }

        public void ShowiTunesOpenedAlert(RestoreControl ctl)
        {
            NSAlert openedAlert = transUI.CommonAlert(UI.TransferAlertID.ITIU);
            openedAlert.RunModal();
        }

        /// <summary>
        /// A null array is replaced by an empty one, so the UI always receives an array. The update
        /// is posted to the main thread without waiting.
        /// </summary>
        public void UpdateRestoreData(RestoreControl ctl, NSArray restoreData)
        {
            if (restoreData == null)
            {
                restoreData = new NSArray();
            }
            BeginInvokeOnMainThread(() =>
            {
                transUI.SetRestoreData(restoreData);
            });
        }

        /// <summary>
        /// Clears statistics but keeps the item selections.
        /// </summary>
        public void ResetStatisticsInformation(RestoreControl ctl)
        {
            ResetTransInfo(false);
        }

        /// <summary>
        /// Reloads without forcing, so only a restarted source triggers a full reload through
        /// errorDevice.
        /// </summary>
        public void ReloadStatisticsInformation(RestoreControl ctl)
        {
            LoadControllerTransInfo(false);
        }

        /// <summary>
        /// Sets the music row back to its normal state first, then reloads only the music
        /// statistics against the destination, forced when forceReload is true.
        /// </summary>
        public void ReloadMusicStatisticsInformation(RestoreControl ctl, bool forceReload)
        {
            transUI.SetContentState(MobileTrans.UI.TransferContent.Music, MobileTrans.UI.TransferContentState.Normal);
            LoadControllerMusicTransInfo(forceReload);
        }
        #endregion
    }
}
