/*
 * Runs a macOS phone-transfer window with two slots, a source and a destination, each holding one
 * device, plus a statistics controller that counts what can be copied between them. USB connect
 * and disconnect notifications are passed to a device manager, and its insert and remove events
 * are handled on thread-pool threads that fill or empty the slots according to the current mode:
 * OneClick, Backup, Restore or Wipe. In Restore mode the source slot is the backup-file restore
 * control, and in Backup mode the destination is a backup-file device built from the source phone.
 * InitializeComponent must run first; ChangeWorkMode then sets the mode and subscribes the
 * handlers, and ExitTranferPage undoes all of it. The copy button checks registration, the trial
 * and the device limits, runs a TransferController, and afterwards records device usage and
 * removes failed backup files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.AppKit;
using MobileTrans.UI;
using ZALRELIN.Configuration;
using DeviceHelper = ZALRELIN.Common.DeviceHelper;
using ZALRELIN.Device;
using DeviceInterfaceStatus = ZALRELIN.Device.DeviceNodeStatus;
using ZALRELIN.DeviceManagement;
using System.Runtime.CompilerServices;
using System.Threading;
using ZALRELIN.USBDeviceNotifier;
using Archive = ZALRELIN.Device.Backup.Archive;

namespace MobileTrans
{
    /// <summary>
    /// Acts as the window delegate and as the restore delegate, so RestoreControl calls back into
    /// the IRestoreDelegate methods at the end of the class. The slot fields can point at either
    /// connect controller or at the restore control, so handlers always read devices through the
    /// slot fields.
    /// </summary>
    public class MainController : NSWindowDelegate, IRestoreDelegate
    {
        #region Fields

        /// <summary>
        /// Concrete source-side controller. sourceDeviceControl refers to it except in Restore
        /// mode, or after a swap, when it refers to the destination controller.
        /// </summary>
        private DeviceConnectController sourceConnectController;
        /// <summary>
        /// Concrete destination-side controller. After ExchangeDevice it sits in the source slot
        /// and is retagged as Source.
        /// </summary>
        private DeviceConnectController destConnectController;
        /// <summary>
        /// Holds the per-content statistics for the current pair. Its Device and OppositeDevice are
        /// assigned just before each load or reset, and are not kept between calls.
        /// </summary>
        private TransferItemController transStatistician;
        /// <summary>
        /// Reads backup files and reports back through this class's IRestoreDelegate methods. It
        /// becomes the source slot while the mode is Restore.
        /// </summary>
        private RestoreControl restoreControl;

        /// <summary>
        /// The active source slot that every handler reads. It may hold sourceConnectController,
        /// destConnectController after a swap, or restoreControl in Restore mode.
        /// </summary>
        private IConnectControl sourceDeviceControl;
        /// <summary>
        /// The active destination slot. It holds destConnectController, or sourceConnectController
        /// after ExchangeDevice.
        /// </summary>
        private IConnectControl destDeviceControl;

        /// <summary>
        /// Set when an unregistered user accepts the trial window in btnCopy_Click. It is cleared
        /// only by InitializeComponent and is read through HasTryCopyInTrial.
        /// </summary>
        private bool hasTryCopyInTrial;

        private Transface transUI;

        /// <summary>
        /// The USB listener started in InitializeComponent. Its two callbacks turn raw USB property
        /// dictionaries into arrival and removal calls on the device manager.
        /// </summary>
        private USBNotifier usbMotifier;

        /// <summary>
        /// The controller of the most recently started transfer. StopTransfer checks its state, and
        /// a confirmed cancel sets it back to null.
        /// </summary>
        private TransferController transferCtl;

        /// <summary>
        /// The user's choice to erase the destination before copying. It is reset on exit, on swap
        /// and when the destination is removed, and GetTransferParam ignores it for trial
        /// transfers.
        /// </summary>
        private bool bClearDestinationMobile;

        /// <summary>
        /// Count of attached devices shown in the UI, without BlackBerry devices except briefly in
        /// SafeDeviceRemoved. A value above 0 enables the flip control.
        /// </summary>
        private int deviceInsertCount;

        /// <summary>
        /// The trial-limit window while its sheet is open in btnCopy_Click. ModalWindowWillClose
        /// matches against it to end the sheet with the trial status code.
        /// </summary>
        private NSWindow trialWnd;
        /// <summary>
        /// The wipe controller, created only by btnWipeData_prepare. While its wipe state is true,
        /// the insert and remove handlers leave the source slot alone apart from re-pointing it at
        /// the rebooted iOS phone.
        /// </summary>
        private ZALRELIN.Control.SE.SEControl seController;
        /// <summary>
        /// A phone to place in the wipe slot on the next AutoHostDevices in Wipe mode. It is
        /// consumed on first use.
        /// </summary>
        private IMobileDevice shouldEraseDevice;
        /// <summary>
        /// Devices that reported an uncancelled restart. LoadStatisticsInfo forces one full reload
        /// for each and then removes it from the list.
        /// </summary>
        private List<IMobileDevice> rebootDevices = new List<IMobileDevice>();

        public event EventHandler WipingDeviceConnect;
        /// <summary>
        /// Keeps the low-iTunes-version alert to one showing. A device insert, a swap or a new
        /// restore selection resets it so the alert can appear again.
        /// </summary>
        private bool showiTunesVersionCheckAlter;
        #endregion

        #region Methods

        /// <summary>
        /// Builds the controllers and clears the flags. UI wiring and USB listening wait for
        /// InitializeComponent.
        /// </summary>
        public MainController ()
		{
			this.showiTunesVersionCheckAlter=false;
			this.deviceInsertCount=0;
            Console.WriteLine("MainController initialize...");

            this.Initialize ();
		}

        #endregion

        #region Private Methods
        /// <summary>
        /// Attaches the source handlers to whatever control is in sourceDeviceControl and the
        /// destination handlers to destDeviceControl. It must be called again whenever those fields
        /// are reassigned, because the handler a control gets depends on its slot, not on its
        /// concrete controller.
        /// </summary>
        private void RegisterDeviceEvents()
        {
            // Unsubscribing first keeps repeated registration from stacking handlers, since a C#
            // event fires once for each time the same delegate was added.
            this.UnRegisterDeviceEvents();

            //source
            if (this.sourceDeviceControl != null)
            {
                // All three source events are routed together, so a control placed in the source
                // slot reports changes, loads and disconnects to the source-side logic.
                this.sourceDeviceControl.DeviceChanged += this.OnSourceDeviceChanged;
                this.sourceDeviceControl.DeviceLoaded += this.OnSourceDeviceLoaded;
                this.sourceDeviceControl.DeviceDisConnected += this.OnSourceDeviceDisConnected;
            }

            if (this.transStatistician != null)
            {
                // Content loading in the statistician triggers OnDeviceContentsLoaded, which
                // re-evaluates whether Copy can be enabled.
                this.transStatistician.DeviceStateLoaded += this.OnDeviceContentsLoaded;
            }

            //destination
            if (this.destDeviceControl != null)
            {
                this.destDeviceControl.DeviceChanged += this.OnDestDeviceChanged;
                this.destDeviceControl.DeviceLoaded += this.OnDestDeviceLoaded;
                this.destDeviceControl.DeviceDisConnected += this.OnDestDeviceDisConnected;
            }
        }

        /// <summary>
        /// Detaches the six slot handlers from the controls the fields hold right now. A control
        /// already moved out of a field by other code keeps its handlers until ExchangeDevice moves
        /// them.
        /// </summary>
        private void UnRegisterDeviceEvents()
        {
            if (this.sourceDeviceControl != null)
            {
                this.sourceDeviceControl.DeviceChanged -= this.OnSourceDeviceChanged;
                this.sourceDeviceControl.DeviceLoaded -= this.OnSourceDeviceLoaded;
                this.sourceDeviceControl.DeviceDisConnected -= this.OnSourceDeviceDisConnected;
            }

            if (this.destDeviceControl != null)
            {
                this.destDeviceControl.DeviceChanged -= this.OnDestDeviceChanged;
                this.destDeviceControl.DeviceLoaded -= this.OnDestDeviceLoaded;
                this.destDeviceControl.DeviceDisConnected -= this.OnDestDeviceDisConnected;
            }
        }


        #endregion

        /// <summary>
        /// Creates the four controllers and tags the two connect controllers with their starting
        /// sides. The restore control is given this object as its delegate so restore events reach
        /// the methods at the end of the class.
        /// </summary>
        private void Initialize()
        {
            this.sourceConnectController = new DeviceConnectController();
            this.destConnectController = new DeviceConnectController();
            this.transStatistician = new TransferItemController();
            this.restoreControl = new RestoreControl();
            this.restoreControl.RestoreDelegate = this;

            this.sourceConnectController.DeviceType = DeviceTypes.Source;
            this.destConnectController.deviceType = DeviceTypes.Destination;
        }

        /// <summary>
        /// Must be called once, with the UI, before any mode change. It shares the UI with the
        /// three controllers, points both slots at the connect controllers, starts USB listening
        /// and sends the closing of each modal tip window through ModalWindowWillClose.
        /// </summary>
        public void InitializeComponent(Transface ui)
        {
            Console.WriteLine("MainController IinitializeComponent...");
            this.transUI = ui;

            this.sourceConnectController.transUI = this.transUI;
            this.destConnectController.transUI = this.transUI;
            this.transStatistician.transUI = this.transUI;

            this.sourceDeviceControl = this.sourceConnectController;
            this.destDeviceControl = this.destConnectController;

            this.hasTryCopyInTrial = false;

            this.usbMotifier=new USBNotifier();
            this.usbMotifier.SetUSBNotifierConnectCallback(usbNotifierConnectCallback);
            this.usbMotifier.SetUSBNotifierDisConnectCallback(usbNotifierDisConnectCallback);
            this.usbMotifier.StartListen();


            this.transUI.AndroidAuthorizeTipWindow.WillClose+=ModalWindowWillClose;
            this.transUI.USBDebugTipWindow.WillClose+=ModalWindowWillClose;
            this.transUI.LGPTPWindow.WillClose+=ModalWindowWillClose;
            this.transUI.AndroidRecommendationWindow.WillClose+=ModalWindowWillClose;
            this.transUI.iOSRecommendationWindow.WillClose+=ModalWindowWillClose;
            this.transUI.AndroidReconnectTipWindow.WillClose+=ModalWindowWillClose;
            this.transUI.ConnectWindow.WillClose += ModalWindowWillClose;
        }

        /// <summary>
        /// Maps a restore mode to the backup file type the restore control reads. For example
        /// iTBackup gives iTunesBackup and iCloud gives iCloud, while Unset gives SyroMex.
        /// </summary>
        public BackupFileType switchRestoreMode(RestoreMode restoreMode)
        {
            // Unknown restore modes fall back to the SyroMex backup type, the same as WSBackup.
            BackupFileType backupfileType = BackupFileType.SyroMex;
            if (restoreMode == RestoreMode.WSBackup)
            {
                backupfileType = BackupFileType.SyroMex;
            }
            else if (restoreMode == RestoreMode.BBBackup)
            {
                backupfileType = BackupFileType.BlackBerry;
            }
            else if (restoreMode == RestoreMode.iTBackup)
            {
                backupfileType = BackupFileType.iTunesBackup;
            }
            else if (restoreMode == RestoreMode.iTMusic)
            {
                backupfileType = BackupFileType.iTunesMusic;
            }
            else if (restoreMode == RestoreMode.iCloud)
            {
                backupfileType = BackupFileType.iCloud;
            }
            else
            {
                backupfileType = BackupFileType.SyroMex;
            }
            return backupfileType;
        }
        /// <summary>
        /// Sets the file type on the restore control without asking it to reload. ChangeRestoreMode
        /// below is the variant that notifies the control.
        /// </summary>
        public void setRestoreMode(RestoreMode restoreMode)
        {
            restoreControl.FileType = switchRestoreMode(restoreMode);
        }

        /// <summary>
        /// Converts the mode and lets the restore control react to the new type through
        /// restoreModeChanged.
        /// </summary>
        public void ChangeRestoreMode(RestoreMode restoreMode)
        {
            BackupFileType backupfileType = switchRestoreMode (restoreMode);
            restoreControl.restoreModeChanged(backupfileType);

        }

        /// <summary>
        /// Statistics are reset with force before the restore control switches to the newly chosen
        /// backup, so counts from the previous backup are not mixed in. The version-alert flag is
        /// cleared so the check runs again for the new selection.
        /// </summary>
        public void ChangeSelectRestore(NSDictionary restoreInfo)
        {
            this.ResetStatisticsInfo (true);
            restoreControl.restoreListChanged(restoreInfo);
            this.showiTunesVersionCheckAlter=false;
            this.UpdateCopyStatus();
        }

        /// <summary>
        /// Returns the string stored under key, or null when the dictionary is null, the key is
        /// absent or the value is not a string.
        /// </summary>
        public string GetiCloudBackupInfo(NSDictionary info,string key)
        {
            String value = null;
            if (info == null)
                return null;
            try{
                NSObject dicValue= null;
                // A missing key or a value that is not a string makes the cast give null and
                // ToString throw; the catch turns that into a null result.
                info.TryGetValue(new NSString(key),out dicValue);
                NSString strDicValue = dicValue as NSString;
                value = strDicValue.ToString ();
            }catch{
                value = null;
            }
            return value;
        }

        /// <summary>
        /// Has effect only in Restore mode. It fills a device description from seven string fields
        /// of info, each null when absent, and passes a null backup path on as null.
        /// </summary>
        public void ChangeiCloudBackup(NSString backupPath,NSDictionary info,bool forceLoad)
        {
            if (this.currentMode == TransMode.Restore) {

                iCloudDeviceInfo deviceInfo=new iCloudDeviceInfo();
                deviceInfo.UUID=GetiCloudBackupInfo(info,"UUID");
                deviceInfo.Version = GetiCloudBackupInfo(info,"Version");
                deviceInfo.IMEI=GetiCloudBackupInfo(info,"IMEI");
                deviceInfo.DisplayName=GetiCloudBackupInfo(info,"DisplayName");
                deviceInfo.SerialNumber=GetiCloudBackupInfo(info,"SerialNumber");
                deviceInfo.Model=GetiCloudBackupInfo(info,"Model");
                deviceInfo.BackupTime=GetiCloudBackupInfo(info,"BackupTime");

                this.restoreControl.ChangeiCloudBackup(backupPath!=null?backupPath.ToString():null, deviceInfo, forceLoad);
                this.UpdateCopyStatus();
            }
        }


        /// <summary>
        /// Passes BlackBerry 10 credentials or a key straight to the restore control to decrypt the
        /// selected backup.
        /// </summary>
        public void SendBlackBerry10KeyWithAccount (String account, String password, String orSecrectKey)
        {
            restoreControl.SendBlackBerry10KeyWithAccount(account, password, orSecrectKey);
        }

        public void CancelBB10BackupDecrypt()
        {
            restoreControl.CancelBB10BackupDecrypt();
        }

        /// <summary>
        /// Reconnects the destination when its controller wants the debug tip shown again, and
        /// otherwise the source controller. At most one side is retried per call.
        /// </summary>
        public void androidUSBDebugShowAgain()
        {
            if (this.destConnectController.ifNeedShowAgain)
            {
                this.destConnectController.reConnectDevice();
            }
            else
            {
                this.sourceConnectController.reConnectDevice();
            }
        }

        /// <summary>
        /// Set by ChangeWorkMode and reset to Unset by ExitTranferPage. Slot filling, device
        /// listing and every mode-specific branch in the handlers read it.
        /// </summary>
        private TransMode currentMode;

        /// <summary>
        /// Switches the page to a work mode. It points the source slot at the right control, counts
        /// the choice, subscribes the device-manager events, informs the restore control, and for
        /// any mode but Unset wires slot events and hosts the phones already attached.
        /// </summary>
        public void ChangeWorkMode(TransMode workMode)
        {
            this.currentMode = workMode;
            string resultStr = string.Empty;
            switch (workMode)
            {
                case TransMode.Backup:
                    resultStr = "Use_Backup";
                    // Backup, OneClick and Wipe all use the phone source controller. Only Restore
                    // replaces it.
                    this.sourceDeviceControl = this.sourceConnectController;
                    break;
                case TransMode.Restore:
                    // In Restore mode the source side is the backup-file control rather than a
                    // phone, so everything below that reads sourceDeviceControl.Device sees the
                    // restore source.
                    this.sourceDeviceControl = this.restoreControl;
                    resultStr = "Use_Restore";
                    break;
                case TransMode.OneClick:
                    this.sourceDeviceControl = this.sourceConnectController;
                    resultStr = "Use_OneClick";
                    break;
                case TransMode.Wipe:
                    this.sourceDeviceControl = this.sourceConnectController;
                    resultStr = "Use_Wipe";
                    break;
            }
            if (!string.IsNullOrEmpty(resultStr))
            {
                // Every mode selection is counted in usage statistics; Unset falls through the
                // switch with an empty result, so nothing is reported for it.
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("HomeSelect",resultStr);
            }
            // Handlers are removed before they are added on every mode change, so switching modes
            // again without leaving the page never attaches them twice.
            DeviceManager.DeviceInserted -= OnDeviceInserted;
            DeviceManager.DeviceRemoved -= OnDeviceRemoved;
            DeviceManager.DeviceInserted += OnDeviceInserted;
            DeviceManager.DeviceRemoved += OnDeviceRemoved;
            // The restore control learns the mode before phones are hosted, so in Restore mode it
            // is ready to act as the source when statistics load.
            this.restoreControl.ActionWorkModeChange(workMode);

            // Unset leaves the slots as they are and skips hosting and statistics.
            if (workMode != TransMode.Unset)
            {
                this.RegisterDeviceEvents();

                // Insert events for phones that were already attached have fired before this
                // point, so AutoHostDevices fills the empty slots from the current device list.
                this.AutoHostDevices();

                if(workMode != TransMode.Wipe)
                {
                    // Wipe mode skips statistics, because OnSourceDeviceLoaded only loads storage
                    // capacity there.
                    this.ResetStatisticsInfo(true);
                    this.LoadStatisticsInfo(true);
                }

            }
			// RegisterDeviceEvents first unsubscribes and then subscribes, so calling it a second
			// time here leaves exactly one subscription per handler; in Unset mode this is the
			// only call that wires the source and destination controls.
			this.RegisterDeviceEvents();

		}

		/// <summary>
		/// Reverses ChangeWorkMode. It detaches the slot and device-manager handlers, empties both
		/// slots and the statistics, returns both pages to Welcome, and restores the default
		/// pairing of fields to controllers with their sides, so a swap or Restore mode does not
		/// carry into the next mode.
		/// </summary>
		public void ExitTranferPage()
		{
			this.UnRegisterDeviceEvents();

			// This clears the devices of whichever controls the fields hold at this moment, which
			// in Restore mode is the restore control rather than the source phone controller.
			this.sourceDeviceControl.Device = this.destDeviceControl.Device = null;

			this.transStatistician.Device = this.transStatistician.OppositeDevice = null;

			this.sourceDeviceControl.CurrentPage = ConnectionPageType.Welcome;
			this.destDeviceControl.CurrentPage = ConnectionPageType.Welcome;

			// The sides are retagged before the fields are reset, which undoes any swap made by
			// ExchangeDevice.
			this.sourceConnectController.deviceType = DeviceTypes.Source;
			this.destConnectController.deviceType = DeviceTypes.Destination;

			this.sourceDeviceControl = this.sourceConnectController;
			this.destDeviceControl = this.destConnectController;

			// The reset here is not forced.
			this.ResetStatisticsInfo(false);

			DeviceManager.DeviceInserted -= OnDeviceInserted;
			DeviceManager.DeviceRemoved -= OnDeviceRemoved;

			this.currentMode=TransMode.Unset;

            this.bClearDestinationMobile = false;
            this.transUI.ChangeDestinationClearState(false);
		}


		/// <summary>
		/// Handles the user picking a phone from the list built by getOtherDevice. The source can
		/// be set only in OneClick, Backup or Wipe, and the destination only in OneClick or
		/// Restore; other combinations are only logged.
		/// </summary>
		public void DeviceSelectChanged(NSDictionary deviceInfo,MobileIdentifier nMobileID)
		{
            // The loop runs over an array copy, so changes to the manager's list during the loop
            // do not affect it.
            IMobileDevice[] arrDevices = ZALRELIN.DeviceManagement.DeviceManager.Devices.ToArray();
            foreach (IMobileDevice iDevice in arrDevices)
			{
                // Matches the phone by the "ID" entry of the dictionary produced by
                // getOtherDevice.
                if (iDevice.DeviceInfo.Id == deviceInfo.ObjectForKey(new NSString("ID")).ToString())
				{
                    if (nMobileID == MobileIdentifier.Source)
                    {
                        if (currentMode == TransMode.OneClick || currentMode == TransMode.Backup)
                        {
                            // Statistics are reset while the old pair is still in place, and only
                            // then is the source replaced and loaded again.
                            this.ResetStatisticsInfo(false);

                            if (currentMode == TransMode.Backup)
                            {
                                // In Backup mode the destination is a backup-file device built
                                // from the chosen source, so it is set before the source and
                                // statistics load.
                                this.destDeviceControl.Device = Archive.BackupFileManager.CreateDevice(iDevice);
                            }

                            // In Backup mode this source assignment comes after the backup-file
                            // destination created from the same phone.
                            this.sourceDeviceControl.Device = iDevice;

                            this.LoadStatisticsInfo(false);

                            SetControlOppsiteDevice(this.destDeviceControl.Device,this.sourceDeviceControl.Device);
                        }
                        else if (currentMode == TransMode.Wipe)
                        {
                            // Wipe replaces the source the same way but creates no destination.
                            this.ResetStatisticsInfo(false);
                            this.sourceDeviceControl.Device = iDevice;
                            this.LoadStatisticsInfo(false);
                            SetControlOppsiteDevice(this.destDeviceControl.Device, this.sourceDeviceControl.Device);
                        }
                        else
                        {
                            Console.WriteLine("can't to set source");
                        }
                    }
                    else
                    {
                        if (currentMode == TransMode.OneClick || currentMode == TransMode.Restore)
                        {
                            // The destination is replaced without a reset first, unlike the source
                            // path, and statistics reload for the new pair.
                            this.destDeviceControl.Device = iDevice;
                            this.LoadStatisticsInfo(false);

                            SetControlOppsiteDevice(iDevice, this.sourceDeviceControl.Device);
                        }
                        else
                        {
                            Console.WriteLine("can't to set DEST");
                        }
                    }
				}
			}
		}

		/// <summary>
		/// Lists the phones the user can choose from, as dictionaries of DisplayName and ID, or
		/// returns null when no mode is set. Phones already in a slot relevant to the mode are left
		/// out.
		/// </summary>
		public NSArray getOtherDevice()
		{
			if (this.currentMode != TransMode.Unset)
			{
                IMobileDevice[] arrDevices = ZALRELIN.DeviceManagement.DeviceManager.Devices.ToArray();
				NSMutableArray array = new NSMutableArray();


                foreach (IMobileDevice iDevice in arrDevices)
				{
                    // BlackBerry phones are never offered for selection.
                    if (iDevice.DeviceInfo.OSPlatform == MobilePlatformID.BlackBerry) continue;

                    // Example: in OneClick with phone A as source, B as destination and C
                    // attached, only C is listed. In Backup or Wipe only the source phone is
                    // hidden, and in Restore only the destination.
                    if (this.currentMode == TransMode.OneClick)
					{
						if (this.sourceDeviceControl.Device == iDevice) continue;
						if (this.destDeviceControl.Device == iDevice) continue;

					}
                    else if (this.currentMode == TransMode.Backup || this.currentMode == TransMode.Wipe)
					{
						if (this.sourceDeviceControl.Device == iDevice) continue;

					}
                    else if (this.currentMode == TransMode.Restore)
                    {
                        if (this.destDeviceControl.Device == iDevice) continue;
                    }

					// Each entry holds the phone's display name and its ID, and
					// DeviceSelectChanged matches the ID against DeviceInfo.Id.
					array.Add(NSDictionary.FromObjectsAndKeys(new object[]{iDevice.DeviceInfo.DisplayName,iDevice.DeviceInfo.Id}, new object[]{"DisplayName","ID"}));
				}

				return array;
			}

			return null;
		}

		/// <summary>
		/// Passes a folder to the restore control to search for BlackBerry backups.
		/// </summary>
		public void AddBlackBerryBackupSearchPath(NSString searchPath)
		{
			this.restoreControl.btnAddFilePath_Click((String) searchPath);
		}

		/// <summary>
		/// After a delete, the copy state is evaluated again because the selected backup may be the
		/// deleted one.
		/// </summary>
		public void DeleteBackupFile(NSDictionary deleteFile)
		{
			this.restoreControl.tsMenuDelete_Click(deleteFile);
			this.UpdateCopyStatus();
		}

		/// <summary>
		/// Forwards the checked iTunes playlists to the restore control.
		/// </summary>
		public void ChangeiTunesMusicSelects(NSArray selects)
		{
			this.restoreControl.PlayListItemCheckEvent (selects);
		}
        /// <summary>
        /// Converts a USB property dictionary into a plain dictionary, recursing into the
        /// DeviceInterface array. For example {idVendor: NSNumber 1234, USB Product Name: "P"}
        /// becomes {"idVendor": "1234", "USB Product Name": "P"}. Keys that are null or empty are
        /// skipped.
        /// </summary>
        public Dictionary<string, object> getDictionaryFromNSDictionary(NSDictionary usbDeviceInfo)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach (NSObject obj in usbDeviceInfo.Keys)
            {
                string keyStr = string.Empty;
                try
                {
                    keyStr = obj.ToString();
                }
                catch (NullReferenceException)
                {
                    continue;
                }
                

                if (string.IsNullOrEmpty(keyStr))
                    continue;
                // DeviceInterface holds an array of dictionaries, which is converted recursively;
                // other values become strings, and NSNumber becomes its string value.
                if (keyStr.CompareTo("DeviceInterface") == 0)
                {
                    // This cast requires DeviceInterface to hold an NSArray of dictionaries, and
                    // each element is converted by the same method.
                    NSArray objArray = (NSArray)usbDeviceInfo.ObjectForKey(new NSString("DeviceInterface"));

                    NSDictionary[] objArray2 = NSArray.FromArray<NSDictionary>(objArray);

                    List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();

                    foreach (NSDictionary dic2 in objArray2)
                    {
                        Dictionary<string, object> dic3 = getDictionaryFromNSDictionary(dic2);
                        list.Add(dic3);
                    }
                    // For keys that repeat, the first value is kept.
                    if(!dic.ContainsKey(keyStr))
                        dic.Add(keyStr, list);
                }
                else
                {
                    NSObject objValue = usbDeviceInfo.ObjectForKey(obj);
                    Object valueStr = null;
                    Class objValueClass = new Class(objValue.ClassHandle);
                    string objValueClassName = objValueClass.Name;
                    // Only a value whose Objective-C class name is exactly NSNumber takes the
                    // StringValue path; every other class uses ToString.
                    if (new Class(objValue.ClassHandle).Name.CompareTo("NSNumber") == 0)
                    {
                        NSNumber numberValue = (NSNumber)objValue;
                        valueStr = numberValue.StringValue;
                    }
                    else
                    {
                        valueStr = usbDeviceInfo.ObjectForKey(obj).ToString();
                    }
                    if (!dic.ContainsKey(keyStr))
                        dic.Add(keyStr, valueStr);
                }
            }
            return dic;
        }

        /// <summary>
        /// Runs for each USB connect. It starts the iOS device listeners, reads five identifying
        /// properties, stores the full converted dictionary by port, and reports the arrival to the
        /// device manager. Each step has its own catch, so a failure in one is only logged.
        /// </summary>
        public void usbNotifierConnectCallback(NSDictionary usbDeviceInfo)

        {
            
			try {
				// The iOS listeners are started each time a USB device connects; a start failure
				// is only logged.
				ZALRELIN.Device.IOS.IOSDeviceManager.GetManager ().Start ();
				ZALRELIN.Device.IOS.DeviceListenerUtils.Start();
			} catch (Exception ex) {
				Syromex.IOSDatabase.Photos.Loger.WriteLine ("IOSDeviceManager Start Error" + ex.ToString(), Syromex.IOSDatabase.Photos.LogerLevel.Error);
			}
            

			string locationID = null;
			string deviceName = null;
			string serialNumber = null;
			string deviceIDStr = null;
			string vendorID = null;
            Dictionary<string, object> dic = null;
			try {
				// The keys are read in order, so the first missing one throws out of the block and
				// leaves it and every later value null, including dic.
				locationID = usbDeviceInfo.ObjectForKey (new NSString ("locationID")).ToString ();
				deviceName = usbDeviceInfo.ObjectForKey (new NSString ("USB Product Name")).ToString ();
				serialNumber = usbDeviceInfo.ObjectForKey (new NSString ("USB Serial Number")).ToString ();
				deviceIDStr = usbDeviceInfo.ObjectForKey (new NSString ("idProduct")).ToString ();
				vendorID = usbDeviceInfo.ObjectForKey (new NSString ("idVendor")).ToString ();
                 dic = getDictionaryFromNSDictionary(usbDeviceInfo);
			} catch (Exception ex) {
				Syromex.IOSDatabase.Photos.Loger.WriteLine ("USB Connected! Read USB Device Information Error" + ex.ToString(), Syromex.IOSDatabase.Photos.LogerLevel.Error);
			}
            
            // Device info is stored by USB locationID, and a reconnect on the same port replaces
            // the old entry.
            if (!string.IsNullOrEmpty(locationID) && DeviceHelper.allDeviceInfoDic.ContainsKey(locationID))
            {
                DeviceHelper.allDeviceInfoDic.Remove(locationID);
            }
            // A device is stored only when every property and the conversion succeeded, because
            // dic is assigned last inside the try.
            if(!string.IsNullOrEmpty(locationID) && dic != null)
            {
                DeviceHelper.allDeviceInfoDic.Add(locationID, dic);
            }
			try{
				// vendorID and deviceIDStr are parsed as decimal; if reading them failed,
				// int.Parse throws and the arrival is only logged.
				DeviceManager.OnDeviceArrival (locationID, "null", int.Parse(vendorID), int.Parse(deviceIDStr), serialNumber, true);
				Console.Write ("device:"+deviceName+" insert \n");
			}catch (Exception ex) {
				Syromex.IOSDatabase.Photos.Loger.WriteLine ("USB Connected! OnDeviceArrival Error" + ex.ToString(), Syromex.IOSDatabase.Photos.LogerLevel.Error);
			}
		}
		
		/// <summary>
		/// Mirrors the connect callback for removal. It does not remove the port's entry from
		/// allDeviceInfoDic; that entry stays until a device connects on the same locationID.
		/// </summary>
		public void usbNotifierDisConnectCallback (NSDictionary usbDeviceInfo)
		{
			string locationID = null;
			string deviceName = null;
			string serialNumber = null;
			string deviceIDStr = null;
			string vendorID = null;
			try {
				locationID = usbDeviceInfo.ObjectForKey (new NSString ("locationID")).ToString ();
				deviceName = usbDeviceInfo.ObjectForKey (new NSString ("USB Product Name")).ToString ();
				serialNumber = usbDeviceInfo.ObjectForKey (new NSString ("USB Serial Number")).ToString ();
				deviceIDStr = usbDeviceInfo.ObjectForKey (new NSString ("idProduct")).ToString ();
				vendorID = usbDeviceInfo.ObjectForKey (new NSString ("idVendor")).ToString ();
			} catch (Exception ex) {
				Syromex.IOSDatabase.Photos.Loger.WriteLine ("USB DisConnected! Read USB Device Information Error" + ex.ToString(), Syromex.IOSDatabase.Photos.LogerLevel.Error);
			}
			
			try {
				// Removal uses the same arrival call with false as its last argument.
				DeviceManager.OnDeviceArrival (locationID, "null", int.Parse(vendorID), int.Parse(deviceIDStr), serialNumber, false);
				Console.Write ("device:"+deviceName+" remove \n");
			} catch (Exception ex) {
				Syromex.IOSDatabase.Photos.Loger.WriteLine ("USB DisConnected! OnDeviceArrival Error" + ex.ToString(), Syromex.IOSDatabase.Photos.LogerLevel.Error);
			}
		}


        /// <summary>
        /// Logs the device and queues handling for any device not already in a slot. Devices
        /// already in a slot cause no further action.
        /// </summary>
        private void OnDeviceInserted(IMobileDevice device)
        {
            Console.WriteLine("OnDeviceInserted... "+device.DeviceInfo.SerialNumber);
            if (device != this.destDeviceControl.Device && device != this.sourceDeviceControl.Device)
            {
                // The device is handled off the notification thread; it is filtered here and
                // checked again in SafeDeviceInserted, because the slots may fill between the two
                // checks.
                ThreadPool.QueueUserWorkItem(SafeDeviceInserted, device);
            }
        }

        /// <summary>
        /// Every removal is queued; SafeDeviceRemoved works out on the pool thread which slot, if
        /// any, held the device.
        /// </summary>
        private void OnDeviceRemoved(ZALRELIN.Device.IMobileDevice device)
        {
            Console.WriteLine("OnDeviceRemoved...");
            ThreadPool.QueueUserWorkItem(SafeDeviceRemoved, device);
        }

        /// <summary>
        /// Places a newly inserted phone in an empty slot according to the mode, then refreshes the
        /// connected count and the flip control. Any exception is swallowed, so a failure leaves
        /// the slots and count unchanged.
        /// </summary>
        private void SafeDeviceInserted(object state)
        {
            ZALRELIN.Device.IMobileDevice device = state as ZALRELIN.Device.IMobileDevice;
            // BlackBerry phones are never placed in a slot; only the guide is shown, and they are
            // left out of the connection count below.
            if (device.DeviceInfo.OSPlatform == MobilePlatformID.BlackBerry)
            {
                if (transUI != null)
                {
                    transUI.showBlackBerryGuide();
                }
            }
            else if (device != this.destDeviceControl.Device && device != this.sourceDeviceControl.Device)
            {
                try
                {
					// A new phone lets the iTunes version alert appear again.
					this.showiTunesVersionCheckAlter=false;
                     Console.WriteLine("SafeDeviceInserted... "+device.DeviceInfo.SerialNumber);

                    //若当前页面device=null，则填充当前连接设备到当前页面
                    if (currentMode == TransMode.OneClick)
                    {
                        if (this.destDeviceControl.Device == null)
                        {
                            this.destDeviceControl.Device = device;
                        }
                        else if (this.sourceDeviceControl.Device == null)
                        {
                            this.sourceDeviceControl.Device = device;
                        }
                    }
                    else if (currentMode == TransMode.Backup)
                    {
                        // Backup mode uses only the source slot, because its destination is a
                        // backup file.
                        if (this.sourceDeviceControl.Device == null)
                        {
                            this.sourceDeviceControl.Device = device;
                        }
                    }
                    else if (currentMode == TransMode.Restore)
                    {
                        // Restore mode uses only the destination slot, because the source is the
                        // backup-file control.
                        if (this.destDeviceControl.Device == null)
                        {
                            this.destDeviceControl.Device = device;
                        }
                    }
                    else if (currentMode == TransMode.Wipe)
                    {
                        // During a wipe an iOS phone reboots and comes back as a new device
                        // object; it is matched to the wiped phone by PSN, compared without regard
                        // to case, and the wipe controller is pointed at it again.
                        if (this.seController != null && this.seController.getDeviceisWipeState())
                        {
                            if (this.sourceDeviceControl.Device != null)
                            {
                                if(device.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
                                {
                                    // The new iOS object must be connected and its info loaded
                                    // before its PSN can be compared.
                                    device.Connect();
                                    // Blocks this pool thread until the device info, including
                                    // PSN, has loaded.
                                    device.DeviceInfo.Load(null, null).WaitDone();
                                    // If either PSN is null, ToLower throws and the outer catch
                                    // ends the handler with nothing changed.
                                    if(device.DeviceInfo.PSN.ToLower() == sourceDeviceControl.Device.DeviceInfo.PSN.ToLower())
                                    {
                                        this.sourceDeviceControl.Device = device;
                                        // The wipe controller is given the new object and told
                                        // that the wiping device has reconnected, so the wipe
                                        // continues on it.
                                        this.seController.SEControl_setPara(device, transUI, ZALRELIN.Device.WipeLevel.Privateinformation);
                                        this.seController.SEControl_WipingDeviceConnect(this,EventArgs.Empty);
                                    }
                                }
                            }
                            // While a wipe is running no other slot or count update happens,
                            // whether or not the device matched.
                            return;
                        }
                        else
                        {
                            // With no wipe running, Wipe mode fills only an empty source slot.
                            if (this.sourceDeviceControl.Device == null)
                            {
                                this.sourceDeviceControl.Device = device;
                            }
                        }
                    }
					
					// Example: with 3 devices connected, 1 of them BlackBerry, the count shown is
					// 2, and flipping is enabled only while that count is above 0.
					this.deviceInsertCount=DeviceManager.Devices.Count;
					// The count comes from the live device list, not only from this device, so it
					// is correct after several inserts.
					foreach(IMobileDevice d in DeviceManager.Devices)
					{
						if(d.DeviceInfo.OSPlatform == MobilePlatformID.BlackBerry)
						{
							this.deviceInsertCount--;
							Console.WriteLine ("insert blackberry device do not add count");
						}
					}
					Console.WriteLine ("after Inserted device count = {0}", this.deviceInsertCount);
					if(this.transUI!=null){
						this.transUI.ChangeMobieConnectCount(this.deviceInsertCount);
						this.transUI.ChangeFlipEnabled(this.deviceInsertCount>0);
					}
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Clears the slot holding the removed device, recomputes and rehosts, and notifies the
        /// wipe controller. Both stages swallow exceptions.
        /// </summary>
        private void SafeDeviceRemoved(object state)
        {
            IMobileDevice device = state as IMobileDevice;
            Console.WriteLine("SafeDeviceRemoved...");
            try
            {
                //擦除时断开device连接不做任何处理
                if(sourceDeviceControl != null && sourceDeviceControl.Device != null)
                {
                    // While an iOS source is being wiped, its disconnect is ignored entirely, so
                    // the slot keeps the old object until SafeDeviceInserted puts the rebooted
                    // phone in its place.
                    if(sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.iOS && this.seController != null && this.seController.getDeviceisWipeState())
                    {
                        return;
                    }
                }
            }
            catch {}
			
            try
            {

                // Only the side that held the device is cleared, together with the matching side
                // of the statistics. A device in neither slot changes no slot.
                if (this.sourceDeviceControl.Device == device)
                {
                    this.sourceDeviceControl.Device = null;
                    this.transStatistician.Device = null;
                }
                else if (this.destDeviceControl.Device == device)
                {
                    this.destDeviceControl.Device = null;
                    this.transStatistician.OppositeDevice = null;

                    // Losing the destination turns off the erase-before-copy choice, so it never
                    // carries over to the next destination phone.
                    this.bClearDestinationMobile = false;
                    this.transUI.ChangeDestinationClearState(false);

                }

				// Unlike the insert path, this count keeps BlackBerry devices; AutoHostDevices
				// recomputes it without them right after.
				this.deviceInsertCount=DeviceManager.Devices.Count;
				// Refilling the empty slots from the devices still attached lets a third phone
				// take the place of the one just removed.
				this.AutoHostDevices();
				
				// The wipe controller hears of each removal that reaches this point, whether or
				// not a wipe is running.
				if(this.seController!=null)
				{
					this.seController.deviceDisConnectWhenWipe();
				}
				
				if(this.transUI!=null){
					this.transUI.ChangeMobieConnectCount(this.deviceInsertCount);
					this.transUI.ChangeFlipEnabled(this.deviceInsertCount>0);
				}

            }
            catch (Exception) { }
        }
		
		private void SetControlOppsiteDevice(IMobileDevice sourceOppositeDevice, IMobileDevice destOppositeDevice)
		{
		}
		
		/// <summary>
		/// Places attached non-BlackBerry phones into empty slots by mode, updates the connected
		/// count and UI, and shows the BlackBerry guide for each BlackBerry device found. It can
		/// run on the main or a pool thread, since ChangeWorkMode and SafeDeviceRemoved both call
		/// it.
		/// </summary>
		public void AutoHostDevices()
		{
			IMobileDevice[] tempArray = DeviceManager.Devices.ToArray();
			List<IMobileDevice> lstDevices = new List<IMobileDevice>();
            foreach (IMobileDevice iDevice in tempArray)
            {
                if (iDevice.DeviceInfo.OSPlatform != MobilePlatformID.BlackBerry)
                {
                    lstDevices.Add(iDevice);
                }
                else
                {
                    if(transUI != null)
                    {
                        transUI.showBlackBerryGuide();
                    }
                }
            }
			
			IMobileDevice[] arrDevices = lstDevices.ToArray();

            // True only when more than two non-BlackBerry phones are attached, e.g. 3; only then
            // is an extra OneClick phone reported as a third device.
            bool anotherDeviceConnected = arrDevices.Length > 2;

            int index=0;
            // The count is rebuilt from the live list, minus BlackBerry devices. For example 2
            // phones and 1 BlackBerry give 2.
            deviceInsertCount = DeviceManager.Devices.Count;
            foreach (IMobileDevice d in DeviceManager.Devices)
            {
                if (d.DeviceInfo.OSPlatform == MobilePlatformID.BlackBerry)
                {
                    this.deviceInsertCount--;
                    Console.WriteLine("insert blackberry device do not add count");
                }

            }
            if (this.transUI != null)
            {
                this.transUI.ChangeMobieConnectCount(this.deviceInsertCount);
                this.transUI.ChangeFlipEnabled(this.deviceInsertCount > 0);
            }

            foreach (IMobileDevice iDevice in arrDevices)
            {
                if (currentMode == TransMode.OneClick)
                {
                    // Phones whose platform is unknown are skipped in OneClick and are never
                    // placed in either slot.
                    if (iDevice.DeviceInfo.OSPlatform == MobilePlatformID.Unknown)
                        continue;
                    ++index;
                    // In OneClick the destination is tried first, but an Android phone is not put
                    // into the destination while the source is empty. Example: an Android phone
                    // alone goes to the source, and an iPhone alone goes to the destination.
                    if (this.destDeviceControl.CurrentPage == ConnectionPageType.Welcome)
                    {
                        //if the source device current_page is Not connectioned(the source device not connect any mobile device until now)
                        bool androidPhoneConnectedFlag = this.sourceDeviceControl.Device == null && (iDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android);

                        if (!androidPhoneConnectedFlag && this.sourceDeviceControl.Device != iDevice && this.destDeviceControl.Device == null)
                        {
                            this.destDeviceControl.Device = iDevice;
                            continue;
                        }
                    }

                    // The source takes the phone only if the phone did not just become the
                    // destination and the source page is still Welcome.
                    if (this.sourceDeviceControl.CurrentPage == ConnectionPageType.Welcome &&
                            (this.destDeviceControl.Device != iDevice) && (this.sourceDeviceControl.Device == null))
                    {
                        this.sourceDeviceControl.Device = iDevice;

                    }
                    else if (anotherDeviceConnected)
                    {
                        Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("ThirdDevice", iDevice.DeviceInfo.Manufacturer + "_" + iDevice.DeviceInfo.Model);
                    }
                }
                else if (currentMode == TransMode.Backup)
                {
                    // Backup, Restore and Wipe each fill their single slot with the first fitting
                    // phone and stop.
                    if (this.sourceDeviceControl.CurrentPage == ConnectionPageType.Welcome && (this.sourceDeviceControl.Device == null))
                    {
                        this.sourceDeviceControl.Device = iDevice;
                        this.SetControlOppsiteDevice(this.destDeviceControl.Device, this.sourceDeviceControl.Device);
                        break;
                    }
                }
                else if (currentMode == TransMode.Restore)
                {
                    if (this.destDeviceControl.CurrentPage == ConnectionPageType.Welcome && (this.destDeviceControl.Device == null))
                    {
                        this.destDeviceControl.Device = iDevice;
                        this.SetControlOppsiteDevice(iDevice, this.sourceDeviceControl.Device);
                        break;
                    }
                }
                else if (currentMode == TransMode.Wipe)
                {
                    // After a transfer that asks to erase, the recorded source phone takes
                    // priority for the wipe slot, and it is used once only.
                    if(shouldEraseDevice!=null)
                    {
                        this.sourceDeviceControl.Device=shouldEraseDevice;
                        this.shouldEraseDevice=null;
                        break;
                    }
                    
                    if (this.sourceDeviceControl.CurrentPage == ConnectionPageType.Welcome && (this.sourceDeviceControl.Device == null))
                    {
                        this.sourceDeviceControl.Device = iDevice;
                        this.SetControlOppsiteDevice(this.destDeviceControl.Device, this.sourceDeviceControl.Device);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Loads statistics for the current pair, with the destination as the target the counts are
        /// checked against. The load is forced once for a source that restarted during the last
        /// transfer.
        /// </summary>
        private void LoadStatisticsInfo(bool forceReload)
        {
            // A phone that restarted during the last transfer has its statistics reloaded in full
            // once, and is then taken off the reboot list.
            if (rebootDevices.Contains(this.sourceDeviceControl.Device))
            {
                forceReload = true;
                rebootDevices.Remove(this.sourceDeviceControl.Device);
            }

            if (this.transStatistician != null)
            {
                // The statistician's devices are assigned here because ResetStatisticsInfo leaves
                // them null.
                this.transStatistician.Device = this.sourceDeviceControl.Device;
                this.transStatistician.OppositeDevice = this.destDeviceControl.Device;
                this.transStatistician.LoadStatisticsInfo(this.destDeviceControl.Device, forceReload);
            }
        }

        /// <summary>
        /// Reloads only music counts. It uses whatever Device and OppositeDevice the statistician
        /// holds from the last LoadStatisticsInfo or ResetStatisticsInfo.
        /// </summary>
        private void LoadMusicStaticsInfo(bool forceReload)
        {
            if (this.transStatistician != null)
            {
                this.transStatistician.LoadMusicStatisticsInfo(this.destDeviceControl.Device, forceReload);
            }
        }

        /// <summary>
        /// With forced true, the statistician is asked to discard what it holds. The reset is
        /// written to the log at Error level.
        /// </summary>
        private void ResetStatisticsInfo(bool forced)
        {
            if (this.transStatistician != null)
            {
                // The statistician needs both devices in place only while it resets, and
                // afterwards both are set back to null, so a later LoadStatisticsInfo has to set
                // them again.
                this.transStatistician.Device = this.sourceDeviceControl.Device;
                this.transStatistician.OppositeDevice = this.destDeviceControl.Device;
                this.transStatistician.ResetStatisticsInfo(forced);
                this.transStatistician.Device = null;
                this.transStatistician.OppositeDevice = null;

                Syromex.IOSDatabase.Photos.Loger.WriteLine("ResetStatisticsInfo", Syromex.IOSDatabase.Photos.LogerLevel.Error);
            }
        }


        /// <summary>
        /// Compares the installed iTunes version with 11.4 using System.Version. For example 12.1.3
        /// passes and 11.3.1 does not, and a single-number version such as "12" throws inside
        /// Version and returns false.
        /// </summary>
        public bool CheckItunesVersionNotLower()
        {
            bool ret = false;
            try
            {

                NSDictionary iTunesVersion = new NSDictionary("/Applications/iTunes.app/Contents/version.plist");
                string tunesVer = (NSString)iTunesVersion.ObjectForKey((NSString)"CFBundleVersion");
                // iOS destinations need iTunes 11.4 or later; a missing or unreadable
                // version.plist counts as too old and returns false.
                Version ipodVer = new Version("11.4");
                // Version needs at least a major and a minor part; a null or malformed string
                // throws into the empty catch.
                Version tunesVerFromRegistry = new Version(tunesVer);

                if (tunesVerFromRegistry >= ipodVer)
                {
                    return true;
                }

            }
            catch (Exception)
            {

            }
            return ret;
        }

        /// <summary>
        /// Enables or disables the Start Copy button, and for an iOS destination with iTunes too
        /// old shows a warning once until the flag is reset.
        /// </summary>
        private void UpdateCopyStatus()
        {
            // Copy is enabled only when both sides show their Info page, statistics have loaded
            // and at least one item is selected for copying.
            bool copyEnable = this.transStatistician.StatLoaded &&
                              this.sourceDeviceControl.CurrentPage == ConnectionPageType.Info &&
                              this.destDeviceControl.CurrentPage == ConnectionPageType.Info;

            if (copyEnable)
            {
                bool haveCopy = this.transStatistician.HaveCopy;
                // HaveCopy is read only after the cheaper checks pass.
                copyEnable &= haveCopy;
            }

            if (this.transUI != null)
            {
                this.transUI.ChangeStartCopyEnabled(copyEnable);

                // The alert is only a warning. Copy stays enabled, and the flag keeps later calls
                // from showing the alert again.
                if (copyEnable && (this.destDeviceControl != null) && (this.destDeviceControl.Device != null) && this.destDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.iOS
                        && !this.CheckItunesVersionNotLower() && !this.showiTunesVersionCheckAlter)
                {
                    this.showiTunesVersionCheckAlter = true;
                    // The alert is run on the main thread because this method is also reached from
                    // pool-thread paths such as ExchangeDevice.
                    this.InvokeOnMainThread(() =>
                    {
                        NSAlert alert = this.transUI.CommonAlert(TransferAlertID.ItunesVersionLowID);
                        alert.RunModal();
                    });
                }
            }
        }

        /// <summary>
        /// Handles only a source that was emptied, by clearing the statistics. A newly set source
        /// is handled in OnSourceDeviceLoaded.
        /// </summary>
        private void OnSourceDeviceChanged(object sender, EventArgs e)
        {
            if (this.sourceDeviceControl.Device == null)
            {
                this.ResetStatisticsInfo(false);
            }
        }

        /// <summary>
        /// The statistics load and copy check are queued to the main thread, while the
        /// mode-specific steps after them run at once on the event's own thread.
        /// </summary>
        private void OnSourceDeviceLoaded(object sender, EventArgs e)
        {
            this.InvokeOnMainThread(() =>
                {
                    if (this.currentMode != TransMode.Wipe)
                    {
                        this.LoadStatisticsInfo(false);
                        this.UpdateCopyStatus();
                    }
                }
            );

            // In Backup mode the destination is always a new backup file for the source that has
            // just loaded.
            if (this.currentMode == TransMode.Backup)
            {
                // Each load of a source in Backup mode replaces the destination with a fresh
                // backup-file device for that phone.
                if (this.sourceDeviceControl.Device != null)
                {
                    this.destDeviceControl.Device = Archive.BackupFileManager.CreateDevice(this.sourceDeviceControl.Device);
                    this.SetControlOppsiteDevice(this.destDeviceControl.Device, this.sourceDeviceControl.Device);
                }
            }
            else if (this.currentMode == TransMode.Wipe)
            {
                if (this.sourceDeviceControl.Device != null)
                {
                    this.SetControlOppsiteDevice(destDeviceControl.Device, sourceDeviceControl.Device);
                    // In Wipe mode the start button is enabled as soon as the source loads, with
                    // no statistics needed.
                    this.transUI.ChangeStartCopyEnabled(true);
                    // In Wipe mode statistics are skipped, and only the storage capacity is loaded
                    // for display.
                    this.sourceDeviceControl.Device.StorageInfos.Load(GetStorageInfosCompletedHandler, null);
                }
            }
        }

        /// <summary>
        /// Shows total capacity for the wipe source after its storage info loads, and does nothing
        /// if the mode changed or the source left in the meantime. Any error is ignored.
        /// </summary>
        private void GetStorageInfosCompletedHandler(object sender, SyncCompletedEventArgs e)
        {
            try
            {
                if (this.currentMode == TransMode.Wipe)
                {
                    if (this.sourceDeviceControl.Device != null)
                    {
                        IStorageSpaceInfos info = this.sourceDeviceControl.Device.StorageInfos;

                        long capacity = info.Card.Total;
                        if (this.sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                        {
                            // Example: Android 4.3 adds the external card to capacity, while 4.4
                            // and 5.0 do not; because Minor is tested alone, 3.4 is also left out.
                            if (this.sourceDeviceControl.Device.DeviceInfo.OSVersionCode.Major <= 4 && this.sourceDeviceControl.Device.DeviceInfo.OSVersionCode.Minor < 4)
                            {
                                // Example: a qualifying Android phone with a 16 GB card and a 32
                                // GB external card shows 48 GB; without an external card nothing
                                // is added.
                                capacity += info.ExternalCard != null ? info.ExternalCard.Total : 0;
                            }
                        }
                        this.transUI.ChangeMobileTotalCapacity(MobileIdentifier.Source, capacity);
                    }
                }
            }
            catch (Exception) 
            { 
            
            }
        }
        /// <summary>
        /// The statistics reset is queued to the main thread. In Wipe mode the start button is
        /// disabled right away if the slot still holds a device.
        /// </summary>
        private void OnSourceDeviceDisConnected(object sender, EventArgs e)
        {
            this.InvokeOnMainThread(() =>
                {
                    this.ResetStatisticsInfo(false);
                    this.UpdateCopyStatus();
                }
            );
            if(this.currentMode == TransMode.Wipe)
            {
                if(this.sourceDeviceControl.Device != null)
                {
                    this.transUI.ChangeStartCopyEnabled(false);
                }
            }
        }

        /// <summary>
        /// A loaded destination triggers a statistics reload and a copy check on the main thread.
        /// </summary>
        private void OnDestDeviceLoaded(object sender, EventArgs e)
        {
            Console.WriteLine("OnDestDeviceLoaded");
            this.InvokeOnMainThread(() =>
                {
                    this.LoadStatisticsInfo(false);
                    this.UpdateCopyStatus();
                }
            );
        }

        /// <summary>
        /// Only the copy state is refreshed. In Backup mode the backup-file destination is
        /// recreated from the source, or cleared when there is no source.
        /// </summary>
        private void OnDestDeviceDisConnected(object sender, EventArgs e)
        {
            this.InvokeOnMainThread(() =>
                {
                    this.UpdateCopyStatus();
                }
                );
            // In Backup mode the destination is recreated from the source if one is present, so
            // the backup target reappears after a disconnect.
            if (this.currentMode == TransMode.Backup)
            {
                if (this.sourceDeviceControl.Device != null)
                {
                    this.destDeviceControl.Device = Archive.BackupFileManager.CreateDevice(this.sourceDeviceControl.Device);
                }
                else
                {
                    this.destDeviceControl.Device = null;
                }
            }
        }

        /// <summary>
        /// A changed destination is handled like a loaded one: statistics reload and the copy check
        /// run on the main thread.
        /// </summary>
        private void OnDestDeviceChanged(object sender, EventArgs e)
        {
            this.InvokeOnMainThread(() =>
                {
                    this.LoadStatisticsInfo(false);
                    this.UpdateCopyStatus();
                }
            );
        }

        /// <summary>
        /// Called when the statistician finishes loading, so the Copy button can follow the loaded
        /// counts.
        /// </summary>
        private void OnDeviceContentsLoaded(object sender, EventArgs e)
        {
            this.InvokeOnMainThread(() =>
                {
                    this.UpdateCopyStatus();
                }
                );
        }

        /// <summary>
        /// Swaps source and destination by exchanging the slot fields. It moves each side's
        /// handlers to the control now in that slot, retags the sides, refreshes both views and
        /// reloads the statistics with force. Both slots must hold DeviceConnectController objects
        /// for the casts and retagging below.
        /// </summary>
        private void ExchangeDevice(object state)
        {
            Console.WriteLine("ExchangeDevice...");
            //1.exchange src and dest deviceconnectcontroller
            IConnectControl temp = this.sourceDeviceControl;
            IConnectControl temp2 = this.destDeviceControl;
            this.sourceDeviceControl = temp2;
            this.destDeviceControl = temp;

            // temp is the old source control, now the destination, so it loses the source handlers
            // before gaining the destination handlers.
            temp.DeviceChanged -= OnSourceDeviceChanged;
            temp.DeviceLoaded -= OnSourceDeviceLoaded;
            temp.DeviceDisConnected -= this.OnSourceDeviceDisConnected;
            this.sourceDeviceControl.DeviceChanged += OnSourceDeviceChanged;
            this.sourceDeviceControl.DeviceLoaded += OnSourceDeviceLoaded;
            this.sourceDeviceControl.DeviceDisConnected += this.OnSourceDeviceDisConnected;

            temp2.DeviceChanged -= this.OnDestDeviceChanged;
            temp2.DeviceLoaded -= this.OnDestDeviceLoaded;
            temp2.DeviceDisConnected -= this.OnDestDeviceDisConnected;
            this.destDeviceControl.DeviceChanged += this.OnDestDeviceChanged;
            this.destDeviceControl.DeviceLoaded += this.OnDestDeviceLoaded;
            this.destDeviceControl.DeviceDisConnected += this.OnDestDeviceDisConnected;

            //2.set source device controller's DeviceType to Source type, set dest device controller's DeviceType to Destination type
            DeviceConnectController controller1 = this.sourceDeviceControl as DeviceConnectController;
            DeviceConnectController controller2 = this.destDeviceControl as DeviceConnectController;
            controller1.deviceType = DeviceTypes.Source;
            controller2.deviceType = DeviceTypes.Destination;

            //3. Update conntroller UI
            controller1.RefreshUI();
            controller2.RefreshUI();

            // A swap can bring a new iOS destination, so the version alert may show again.
            this.showiTunesVersionCheckAlter=false;
            //4.refresh statistic items
            this.ResetStatisticsInfo(true);
            this.LoadStatisticsInfo(true);
            this.UpdateCopyStatus();

            //5. uncheck clear before copy data check box
            this.bClearDestinationMobile = false;
            this.transUI.ChangeDestinationClearState(this.bClearDestinationMobile);
        }

		/// <summary>
		/// Turns erase-before-copy on or off. For example, ticking it with Contacts and Photos
		/// selected opens a sheet listing them, and only the default button leaves it on. Unticking
		/// always stores false.
		/// </summary>
		public void SetClearDestination(bool bClear)
		{
			bool bRet = false;
			if (bClear)
			{
				// The list comes from GetSelectedContent, which reads the selection without the
				// trial override.
				NSArray array = this.GetSelectedContent();
				if (array.Count > 0)
				{
					// This path requires a destination device, since its name is shown in the
					// alert.
					string deviceName = this.destDeviceControl.Device.DeviceInfo.DisplayName;
					NSAlert alert = this.transUI.ClearDataAlert(array,deviceName);
					// Clearing stays on only if the user confirms with the default button; with
					// nothing selected the request is accepted without asking.
					int nRet = alert.RunSheetModal(this.transUI.ConnectWindow);

					if (nRet == (int)NSAlertType.DefaultReturn)
					{
						//clear
						bRet = true;
					}
				}
				else
				{
					bRet = bClear;
				}
			}
			this.bClearDestinationMobile = bRet;
			this.transUI.ChangeDestinationClearState(bRet);
		}

        /// <summary>
        /// The swap can involve slow statistics work, so it is queued to a pool thread instead of
        /// running on the click.
        /// </summary>
        public void btnExchange_Click(object sender, EventArgs e)
        {
            // The swap runs on a pool thread, so UI updates inside it go through the statistics
            // and transUI calls, not through the click thread.
            ThreadPool.QueueUserWorkItem(this.ExchangeDevice, null);
        }

        /// <summary>
        /// The type names the slot field, not the concrete controller, so after a swap the
        /// controller asked is the one now in that slot.
        /// </summary>
        public void ReConnectDevice(DeviceTypes type)
        {
            if (type == DeviceTypes.Destination)
            {
                DeviceConnectController controller = this.destDeviceControl as DeviceConnectController;
                controller.TryConnectDevice();
            }
            else
            {
                DeviceConnectController controller = this.sourceDeviceControl as DeviceConnectController;
                controller.TryConnectDevice();
            }
        }

        /// <summary>
        /// Cancels the current task of the controller in the named slot.
        /// </summary>
        public void CancelConnectDevice(DeviceTypes type)
        {
            if (type == DeviceTypes.Destination)
            {
                DeviceConnectController controller = this.destDeviceControl as DeviceConnectController;
                controller.CancelCurTask();
            }
            else
            {
                DeviceConnectController controller = this.sourceDeviceControl as DeviceConnectController;
                controller.CancelCurTask();
            }

        }


        /// <summary>
        /// Ignored while there is no source device; otherwise it updates the statistician's
        /// selection and then the copy state.
        /// </summary>
        public void SetTransContentEnabled(TransferContent content, bool enabled)
        {
            if (this.sourceDeviceControl != null && this.sourceDeviceControl.Device != null)
            {
                this.transStatistician.SetTransferContentChecked(content, enabled);
                this.UpdateCopyStatus();
            }
        }

        /// <summary>
        /// Returns iOS or Android for the device in the named slot, and Normal for an empty slot,
        /// missing info or any other platform.
        /// </summary>
        public MobileSystemType GetDeviceType(MobileIdentifier nMobileID)
        {
            MobileSystemType systemType = MobileSystemType.Normal;
            if (nMobileID == MobileIdentifier.Dest && this.destDeviceControl.Device != null && this.destDeviceControl.Device.DeviceInfo != null)
            {
                if (this.destDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
                {
                    systemType = MobileSystemType.iOS;
                }
                else if (this.destDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    systemType = MobileSystemType.Android;
                }
            }
            else if (nMobileID == MobileIdentifier.Source && this.sourceDeviceControl.Device != null && this.sourceDeviceControl.Device.DeviceInfo != null)
            {
                if (this.sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
                {
                    systemType = MobileSystemType.iOS;
                }
                else if (this.sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    systemType = MobileSystemType.Android;
                }
            }
            return systemType;
        }



        /// <summary>
        /// Forces a statistics reload only when both slots hold devices.
        /// </summary>
        public void ForceReloadDevice()
        {
            if (this.sourceDeviceControl.Device != null && this.destDeviceControl.Device != null)
                this.LoadStatisticsInfo(true);
        }

        /// <summary>
        /// Takes the transfer settings from the statistician's selection, then sets whether to
        /// erase the destination.
        /// </summary>
        private TransferParam GetTransferParam(bool isTrialVersion)
        {
            TransferParam param = transStatistician.GetTransferParam();
            // A trial transfer never clears the destination first, whatever the checkbox says.
            param.CleanBeforeTransfer = isTrialVersion ? false : this.bClearDestinationMobile;
            return param;
        }
        /// <summary>
        /// Shows the confirmation sheet naming both phones, with an empty name for an empty slot,
        /// and returns the sheet's result. btnCopy_Click goes on only when the result is 1.
        /// </summary>
        private int ShowConfirmInfo()
        {
            string src = string.Empty;
            string dest = string.Empty;
            if (this.sourceDeviceControl.Device != null)
            {
                src = this.sourceDeviceControl.Device.DeviceInfo.DisplayName;
            }
            if (this.destDeviceControl.Device != null)
            {
                dest = this.destDeviceControl.Device.DeviceInfo.DisplayName;
            }
            NSAlert alert = this.transUI.ConfirmContentAlert(src,dest);
            return alert.RunSheetModal(this.transUI.ConnectWindow);
        }



        /// <summary>
        /// Device usage is stored as "IMEI:count|" entries; e.g. "A:1|B:2|" becomes "A:2|B:2|" when
        /// A receives again, and "A:1|B:2|C:1|" for a new phone C.
        /// </summary>
        private void saveDeviceInfo(bool IsRegistered)
        {
            // Backup transfers are never counted toward the device limit.
            if (this.currentMode != TransMode.Backup)
            {
                // Only registered transfers are counted, so trial copies never add a device entry.
                if (IsRegistered)
                {
                    IMobileDevice device = this.destDeviceControl.Device;
                    string deviceinfo = LimitCommonUtil.GetDeviceInfosFromRegedit();
                    if (String.IsNullOrEmpty(deviceinfo))
                    {
                        // An empty store starts with a single entry for this phone with a count of
                        // 1.
                        LimitCommonUtil.SetDeviceInfosFromRegedit(device.DeviceInfo.IMEI + ":" + "1" + "|");
                    }
                    else
                    {
                        string[] strArray = deviceinfo.Split('|');
                        StringBuilder deviceinfoBuilder = new StringBuilder();
                        bool isExistDevice = false;
                        foreach (string str in strArray)
                        {
                            if (!String.IsNullOrEmpty(str))
                            {
                                // Each non-empty entry must have the form IMEI:count. The count is
                                // parsed only for the matching IMEI, and every other entry is
                                // written back unchanged.
                                string[] deviceAllInfo = str.Split(':');
                                if (deviceAllInfo[0] == device.DeviceInfo.IMEI)
                                {
                                    int deviceNumber = int.Parse(deviceAllInfo[1]);
                                    ++deviceNumber;
                                    deviceinfoBuilder.Append(deviceAllInfo[0] + ":" + deviceNumber + "|");
                                    isExistDevice = true;
                                }
                                else
                                {
                                    deviceinfoBuilder.Append(deviceAllInfo[0] + ":" + deviceAllInfo[1] + "|");
                                }

                            }
                        }
                        if (!isExistDevice)
                        {
                            deviceinfoBuilder.Append(device.DeviceInfo.IMEI + ":" + "1" + "|");
                        }
                        LimitCommonUtil.SetDeviceInfosFromRegedit(deviceinfoBuilder.ToString());
                    }
                }
            }
        }


        /// <summary>
        /// Only a registered user gets a new wipe controller, set up for the current source phone
        /// and the given task ID. When not registered, seController keeps its previous value.
        /// </summary>
        public void btnWipeData_prepare(object sender,EventArgs e, int nTaskID)
        {
            AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
            bool isRegistered = appDelegate.IsRegistered ();
            if (isRegistered) 
            {
                this.seController=new ZALRELIN.Control.SE.SEControl();
                this.seController.eraseTaskID=nTaskID;
                this.seController.SEControl_setPara(sourceDeviceControl.Device, transUI, ZALRELIN.Device.WipeLevel.Privateinformation);
                this.seController.prepareWipeData();
            }
        }		
        /// <summary>
        /// Starts the wipe only after a successful prepare and only for a registered user.
        /// </summary>
        public void btnWipeData_start(object sender,EventArgs e)
        {
            AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
            bool isRegistered = appDelegate.IsRegistered ();
            if (isRegistered && this.seController != null) 
            {
                this.seController.SEControl_WipeData(this,EventArgs.Empty);
            }
        }
        public void btnWipeData_stop(object sender,EventArgs e)
        {
            // seController is set only by btnWipeData_prepare (registered).
            if (this.seController != null)
                this.seController.ForceClose();
        }
        /// <summary>
        /// Returns 1 when the device limit blocks the source phone and 0 otherwise.
        /// </summary>
        public int getDeviceLimit()
        {
            // The limit comes from the UI. This check uses the source phone's IMEI, while
            // btnCopy_Click checks the destination's. An empty store always returns 0.
            int count = 0;
            count = transUI.TransferLimitTimes();
            string deviceinfo = LimitCommonUtil.GetDeviceInfosFromRegedit();
            // The IMEI is checked with Contains on the whole stored string, so an IMEI that is
            // part of another entry counts as already recorded.
            if (!String.IsNullOrEmpty(deviceinfo) && !deviceinfo.Contains(sourceDeviceControl.Device.DeviceInfo.IMEI))
            {

                // Empty entries are removed, so a trailing separator adds nothing; "A:1|B:2|"
                // gives 2 entries.
                string[] strArray = deviceinfo.Split(new char[]{'|'},StringSplitOptions.RemoveEmptyEntries);

                // Returns 1 and shows the limit alert when a new phone would go beyond the stored
                // device count, e.g. 3 entries against a limit of 3.
                if (strArray.Length >= count)
                {
                    transUI.CommonAlertWithString(TransferAlertID.FreeTrialDeviceLimitID, count.ToString());
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Runs the copy in order: backup-folder check, usage statistics, registration and trial
        /// window, a check that something is selected, device limits for non-Backup modes, optional
        /// erase confirmation, the transfer itself, then bookkeeping and cleanup. Both slots must
        /// hold devices, because the destination is read without a check.
        /// </summary>
        public void btnCopy_Click(object sender, EventArgs e)
        {
            //backup path check
            if (this.currentMode == TransMode.Backup)
            {
                string backupPath = ZalrelinConfig.AppConfig.Backup.LastestDiretory;
                if (!string.IsNullOrEmpty(backupPath))
                {
                    // An unwritable backup folder ends the copy here, before any statistics or
                    // dialogs.
                    if (!TransferUtils.CheckDiretoryCanWrite(backupPath))
                    {
                        return;
                    }
                }
            }
            //End

            GARNOVODataCollectTransInfo();
            bool IsRegistered = true;
            bool isFreeTrial = true;
            bool eraseAfterTransfer = false;
            // int.MaxValue means no contact cap; it is lowered only for an unregistered trial
            // copy.
            int trialContactLimit = int.MaxValue;
            AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
            // Both places start as frontplace and are switched to relationRegister only just
            // before the post-transfer register sheet.
            appDelegate.SetRegisterPlace(FunctionOrderFrontPlace.frontplace);
            appDelegate.SetBuyPlace(FunctionOrderFrontPlace.frontplace);
            IsRegistered = appDelegate.IsRegistered();
            // A destination in Local mode is a backup file, so backing up always counts as allowed
            // without registration.
            isFreeTrial = destDeviceControl.Device.ConnectionMode == DeviceConnectionMode.Local;




            // Before a trial transfer, an unregistered user sees the trial window listing the
            // contacts that would be copied; registering in that window lifts the contact limit.
            if (!IsRegistered && (destDeviceControl.Device.ConnectionMode != DeviceConnectionMode.Local))
            {
                // The trial list holds at most five contacts from the source, and none when the
                // statistician reports that contacts cannot be copied.
                NSArray trialContacts = GetTrialContacts(this.sourceDeviceControl.Device, this.transStatistician.CanCopyContacts);
                trialContactLimit = (int)trialContacts.Count;
                this.transUI.InitializeTrialLimit(trialContacts);

                this.trialWnd = transUI.TrialLimitWindow;
                this.trialWnd.WillClose += this.ModalWindowWillClose;

                TransferUIUtil.SharedInstance().DocWindow = (this.transUI.ConnectWindow);
                // The sheet blocks until the window closes. The returned code is the status
                // ModalWindowWillClose passes to EndSheet.
                int code=TransferUIUtil.SharedInstance().ShowWindowSheetForrespond(trialWnd);

                // Registration is read again because the user may have registered from inside the
                // trial window.
                IsRegistered = appDelegate.IsRegistered();
                if (IsRegistered)
                {
                    trialContactLimit = int.MaxValue;
                }
                else if (code == (int)NSAlertType.DefaultReturn)//OK & CAN_TRANSFER
                {
                    this.hasTryCopyInTrial = true;
                    isFreeTrial = true;
                }

                Console.WriteLine("Trial Limit is closed! + nRet is {0} , free trial is {1}, registered is {2} ",
                    code, isFreeTrial, IsRegistered
                    );
                trialWnd = null;
            }
            // The selection is checked only after the trial step, so the trial window can appear
            // even when nothing is selected.
            if (!transStatistician.HaveCopy)
            {
                Console.WriteLine("source device does not have copy contents selected!");
                return;
            }

            // An unregistered user who declined the trial window, and is not backing up, stops
            // here because isFreeTrial is still false.
            if (IsRegistered || isFreeTrial)
            {
                if (currentMode != TransMode.Backup)
                {
                    int max_num = 0;
                    // The default limit comes from the UI and may be replaced by the business
                    // limit below.
                    max_num = transUI.TransferLimitTimes();
                    string emailInfo = LimitCommonUtil.GetBusinessEmailFromRegedit();
                    string setLimitNum = ZalrelinConfigAppResource.AppConfigAppResource.System.BusinesslimitDeviceNum;
                    if(!string.IsNullOrEmpty(emailInfo)&&!string.IsNullOrEmpty(setLimitNum))
                    {
                         Console.WriteLine("get Business limited:{0} email:{1}", setLimitNum, emailInfo);
                    }
                    // The business device limit from app resources replaces the default limit only
                    // when the stored business email matches the registered email.
                    if ((!string.IsNullOrEmpty(emailInfo)) && emailInfo.Equals(appDelegate.RegEmmail()) && (!string.IsNullOrEmpty(setLimitNum)))
                    {
                        max_num = int.Parse(setLimitNum);
                        Console.WriteLine("set Business limited:{0} email:{1} success", setLimitNum,emailInfo);
                    }
                    string deviceinfo = LimitCommonUtil.GetDeviceInfosFromRegedit();
                    // A destination already recorded skips both limit checks. Example: with a
                    // limit of 5, 3 stored entries pass silently, 4 bring the warning, and 5 block
                    // the copy.
                    if (!String.IsNullOrEmpty(deviceinfo) && !deviceinfo.Contains(destDeviceControl.Device.DeviceInfo.IMEI))
                    {

                        string[] strArray = deviceinfo.Split(new char[]{'|'},StringSplitOptions.RemoveEmptyEntries);
                        

                        // Example: with a limit of 5 and 4 phones already used, a warning offering
                        // a business license appears, and choosing it cancels the copy.
                        if ((strArray.Length == (max_num - 1)))
                        {
                            Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("ShowLimitedDevice", "ShowLimitedDevice");
                            NSAlert alert = this.transUI.CommonAlertWithString(TransferAlertID.TransferLimitLeftID, max_num.ToString ());
                            // Any nonzero result from the warning opens the product page and
                            // cancels; only a zero result lets the copy go on.
                            if (alert.RunModal() != 0)
                            {
                                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("ClickBusinessLicense", "ClickBusinessLicense");
                                TransferUtils.OpenProductURL("DeviceLimitCountURL");
                                return;
                            }
                        }
                        // Once the stored device count reaches the limit, a phone not yet recorded
                        // cannot be a destination.
                        if (strArray.Length >= max_num)
                        {
                            transUI.CommonAlertWithString(TransferAlertID.FreeTrialDeviceLimitID, max_num.ToString ());
                            return;
                        }

                    }
                }
                // confirmRet starts at 1, so no confirmation is asked unless erasing was chosen.
                int confirmRet = 1;
                if (this.bClearDestinationMobile)
                {
                    confirmRet = ShowConfirmInfo();
                }

                if (confirmRet == 1)
                {
					// Removing the handler before adding it keeps only one subscription across
					// repeated copies.
					destDeviceControl.Device.Shutdowning-=this.Device_Shutdowning;
					destDeviceControl.Device.Shutdowning+=this.Device_Shutdowning;
					
                    if (this.transferCtl != null)
                    {
                        this.transferCtl = null;
                    }

                    // The new controller takes the devices, settings, contact cap and UI. For a
                    // trial copy the cap equals the number of contacts listed in the trial window.
                    this.transferCtl = new TransferController(
                        destDeviceControl.Device,
                        sourceDeviceControl.Device,
                        this.GetTransferParam(isFreeTrial),
                        trialContactLimit,
                        this.transUI);

                    // Only a result of 1 is handled as success below; any other value skips
                    // counting and prompting and, for a backup file, deletes it.
                    int transferResult = this.transferCtl.StartTransfer();

                    // The limit counter and the register prompt are updated only after a transfer
                    // that returned 1.
                    if (transferResult == 1)
                    {
                        IMobileDevice sourceDevice = null;
                        IMobileDevice destDevice = null;
                        try
                        {
                            // The slots are read inside a try, and a failure is treated as both
                            // slots being empty.
                            sourceDevice = this.sourceDeviceControl.Device;
                            destDevice = this.destDeviceControl.Device;
                        }
                        catch
                        {
                            sourceDevice = null;
                            destDevice = null;
                        }
                        if (destDevice != null)
                        {
                            // saveDeviceInfo counts the destination only when registered and
                            // outside Backup mode.
                            saveDeviceInfo(IsRegistered);
                        }

                        if (sourceDevice != null && destDevice != null)
                        {
                            RecommendType recommendType = RecommendType.None;

                            // The destination's platform chooses the recommend type, with the
                            // source's as fallback. An unregistered user gets the register sheet
                            // whatever the type.
                            MobilePlatformID src = sourceDevice.DeviceInfo.OSPlatform;
                            MobilePlatformID dest = destDevice.DeviceInfo.OSPlatform;

                            if (dest == MobilePlatformID.iOS)
                            {
                                recommendType = RecommendType.iOS;
                            }
                            else if (dest == MobilePlatformID.Android)
                            {
                                recommendType = RecommendType.Android;
                            }
                            else if (src == MobilePlatformID.iOS)
                            {
                                recommendType = RecommendType.iOS;
                            }
                            else if (src == MobilePlatformID.Android)
                            {
                                recommendType = RecommendType.Android;
                            }
                            if (!IsRegistered || recommendType != RecommendType.None)
                            {
                                if (!IsRegistered && !eraseAfterTransfer)
                                {
                                    //Register
                                    appDelegate.SetRegisterPlace(FunctionOrderFrontPlace.relationRegister);
                                    appDelegate.SetBuyPlace(FunctionOrderFrontPlace.relationRegister);
                                    appDelegate.Register.ShowRegisterSheet(this.transUI.ConnectWindow);
                                }
                            }
                        }
                    }

                    // A Local destination is a backup file; it is disconnected after every run,
                    // and when the transfer did not return 1 or the file could not be saved the
                    // partial file at its address is deleted.
                    if (destDeviceControl.Device != null && destDeviceControl.Device.ConnectionMode == DeviceConnectionMode.Local)
                    {
                        string address = destDeviceControl.Device.Address;
                        // DisConnect closes the backup file, and its result tells whether the file
                        // was saved.
                        bool saved = destDeviceControl.Device.DisConnect ();

                        if (transferResult != 1 || !saved)
                        {
                            File.Delete(address);
                            // With the source gone as well, the UI is reset on the main thread to
                            // show the destination disconnected and no source.
                            if (this.sourceDeviceControl.Device == null)
                            {
                                this.BeginInvokeOnMainThread(() =>
                                {
                                    this.transUI.ChangeMobileState(MobileIdentifier.Dest, MobileState.Disconnected);
                                    this.transUI.ChangeMobileState(MobileIdentifier.Source, MobileState.None);
                                });
                            }
                        }
                    }

					// eraseAfterTransfer is never set to true here, so shouldEraseDevice is always
					// cleared.
					if(eraseAfterTransfer){
						this.shouldEraseDevice=this.sourceDeviceControl.Device;
						this.transUI.modeChanged(TransMode.Wipe, RestoreMode.Unset);
					}else{
						this.shouldEraseDevice=null;
					}
                }
            }
        }
		
		/// <summary>
		/// Records a phone that announces a restart which was not cancelled, at most once each.
		/// LoadStatisticsInfo later forces one full reload for it.
		/// </summary>
		void Device_Shutdowning (object sender, DeviceShutdowningEventArgs e)
		{
			if (e.Kind == DeviceShutdownKind.Restart && !e.Cancel)
			{
				if(!rebootDevices.Contains(sender as IMobileDevice))
				{
					rebootDevices.Add(sender as IMobileDevice);
				}
			}
		}
		
        /// <summary>
        /// While a transfer is working, asks for confirmation and cancels on the default button; in
        /// any other state it only closes the transfer window.
        /// </summary>
        public void StopTransfer()
        {
            if (this.transferCtl != null && this.transferCtl.CurrentState == TransferWorkState.Working)
            {
                // Stopping is shown while the question is open, and the state goes back to
                // Transfering if the user declines.
                this.transUI.SetTranferState(TransferState.Stopping);
                NSAlert askAlert = this.transUI.CommonAlert(TransferAlertID.ExitTransferID);
                int nRet = askAlert.RunModal();
                // A cancel is sent only if the transfer has not finished while the question was
                // open; otherwise the transfer state is shown again.
                if (nRet == (int)NSAlertType.DefaultReturn &&
                    this.transferCtl.CurrentState != TransferWorkState.Completed)
                {
                    this.transUI.SetTranferState(TransferState.Cancelling);
                    this.transferCtl.CancelTransfer();
                    this.transferCtl = null;
                }
                else
                {
                    transUI.SetTranferState (TransferState.Transfering);
                }
            }
            else
            {
                this.transUI.TransferWindow.Close();
            }
        }

        /// <summary>
        /// Runs the register window modally. If the user registered, the open trial window is
        /// closed, which ends its sheet through ModalWindowWillClose, and btnCopy_Click then reads
        /// the new registration.
        /// </summary>
        public void ShowTrialRegistWindow(NSWindow registWnd)
        {
            NSApplication.SharedApplication.RunModalForWindow(registWnd);

            AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;

            if (this.trialWnd != null && appDelegate.IsRegistered())
            {
                this.trialWnd.Close();
            }
        }

        /// <summary>
        /// Returns at once for None. Otherwise the recommendation window for the platform is shown
        /// through the shared UI helper over the connect window.
        /// </summary>
        private void ShowRecommondWindow(RecommendType rcType)
        {
            if (rcType == RecommendType.None)
                return;

            NSWindow recommondWindow = null;
            if (rcType == RecommendType.Android)
            {
                recommondWindow = this.transUI.AndroidRecommendationWindow;
            }
            else if (rcType == RecommendType.iOS)
            {
                recommondWindow = this.transUI.iOSRecommendationWindow;
            }
            if (recommondWindow != null)
            {
                TransferUIUtil.SharedInstance().DocWindow = (this.transUI.ConnectWindow);
                TransferUIUtil.SharedInstance().ShowWindowSelector(recommondWindow);
            }
        }

        /// <summary>
        /// Sends two usage values: in Backup, whether the first configured folder equals the
        /// default one, ignoring case; in OneClick, whether any backup file name contains the
        /// source phone's name. Example: source "Phone A" and a file "Phone A_1" give
        /// SameSourcePhone.
        /// </summary>
        private void GARNOVODataCollect() {
            if (this.sourceDeviceControl.Device == null || this.destDeviceControl.Device == null) {
                return;
            }
            string defaultBackupPath = ZalrelinConfig.AppConfig.Backup.DefaultDirectory;
            // Reads the first configured backup directory; an empty list throws, and that is not
            // caught here.
            string presentBackup = ZalrelinConfig.AppConfig.Backup.BackupDirectories[0];
            if (string.IsNullOrEmpty(defaultBackupPath) || string.IsNullOrEmpty(presentBackup)) {
                return;
            }
            string result = string.Empty;

            if (this.currentMode == TransMode.Backup)
            {
                if (defaultBackupPath.Equals(presentBackup, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = "DefaultBackupPlace";
                }
                else
                {
                    result = "ChangeBackupPlace";
                    
                }
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("BackupPlace", result);
            }

            if (this.currentMode == TransMode.OneClick) {
                result = string.Empty;
                bool hasSameNameFile = false;
                // Each listed file is cast to the concrete backup-file type to read its Name.
                foreach (IBackupFileInfo externFileInfo in Archive.BackupFileManager.GetFiles()) {
                    Archive.BackupFileInfo internalFileInfo = (Archive.BackupFileInfo)externFileInfo;
                    if (!string.IsNullOrEmpty(this.sourceDeviceControl.Device.DeviceInfo.DisplayName) && internalFileInfo.Name.Contains(this.sourceDeviceControl.Device.DeviceInfo.DisplayName)) {
                        hasSameNameFile = true;
                        break;
                    }
                }
                if (hasSameNameFile) {
                    result = "SameSourcePhone";
                } else if (Archive.BackupFileManager.GetFiles().Length > 0) {
                    result = "DifferentSourcePhone";
                } else {
                    result = "NoBackupOneClick";
                }
                if (!string.IsNullOrEmpty(result)) {
                    Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("BackupButOneClick", result);
                }
            }
        }

        /// <summary>
        /// Days counts whole elapsed days, so 47 hours gives 1 and key[1]; a time in the future
        /// gives a negative count and key[0].
        /// </summary>
        public void CollectiTunesRestoreTime(DateTime time,string target, string[] key) {
            if (key.Length < 3) return;
            string result = string.Empty;
            // Example: a restore 0 days ago reports key[0], 1–2 days ago key[1], and 3 or more
            // days ago key[2]; fewer than three keys reports nothing.
            int dayat = (DateTime.Now-time).Days;

            if (dayat < 1)
            {
                result = key[0];
            }
            else if (dayat >= 1 && dayat < 3)
            {
                result = key[1];
            }
            else
            {
                result = key[2];
            }
            if (!string.IsNullOrEmpty(result))
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(target, result);
            }
        }

        /// <summary>
        /// Maps the device's platform to a Backup_OS or Restore_OS value. Any platform other than
        /// Android or iOS leaves the value empty, and nothing is sent.
        /// </summary>
        private void GARNOVODataCollectBackupInfo(IMobileDevice device, bool isBackup)
        {
            string key = string.Empty;
            string value = string.Empty;
            if (isBackup)
            {
                key = "Backup_OS";
                if (device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    value = "Android_Backup";
                }
                else if (device.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
                {
                    value = "iOS_Backup";
                }
            }
            else
            {
                key = "Restore_OS";
                if (device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    value = "Android_Restore";
                }
                else if (device.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
                {
                    value = "iOS_Restore";
                }
            }
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(key, value);
            }
        }

        /// <summary>
        /// Sends the platform pair, device names and erase choice, then statistics from the
        /// statistician and backup counts, and for a restore the file source and the iTunes restore
        /// intervals. Nothing is sent unless both slots hold devices.
        /// </summary>
        private void GARNOVODataCollectTransInfo()
        {
            IMobileDevice sourceDevice = this.sourceDeviceControl.Device;
            IMobileDevice destDevice = this.destDeviceControl.Device;
            if (sourceDevice != null && destDevice != null)
            {
                string s = sourceDevice.DeviceInfo.OSPlatform.ToString ();
                string d =destDevice.DeviceInfo.OSPlatform.ToString ();
                // Example: an iOS source and Android destination send "iOS_Android" after the four
                // tab characters of the format.
                Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("TransOS", string.Format("\t\t\t\t{0}_{1}", s,d));
                
                string transSrcDeviceName = sourceDevice.DeviceInfo.DisplayName;
                string transDstDeviceName = destDevice.DeviceInfo.DisplayName;
                string transOS_ClearOrNot = string.Format("\t\t\t\t{0}_{1}_{2}", transSrcDeviceName, transDstDeviceName,
                                                          this.bClearDestinationMobile ? "Clear" : "UnClear");
                Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("ClearPhone", transOS_ClearOrNot);

                this.transStatistician.GARNOVODataCollectTransInfo(this.currentMode);
                this.GARNOVODataCollect();
                if (destDevice.ConnectionMode == DeviceConnectionMode.Local)//Backup
                {
                    this.GARNOVODataCollectBackupInfo(sourceDevice, true);
                }
                // A source in Mobile mode is treated as a backup file being restored onto a phone.
                if (sourceDevice.ConnectionMode == DeviceConnectionMode.Mobile)//Restore
                {
                    this.GARNOVODataCollectBackupInfo(destDevice, false);
                    StringBuilder revAndBackupRevBuilder = new StringBuilder(sourceDevice.DeviceInfo.OSPlatform.ToString());
                    revAndBackupRevBuilder.AppendFormat("_{0}", destDevice.DeviceInfo.OSPlatform.ToString());
                    Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("BackupOS_RestoreOS", revAndBackupRevBuilder.ToString());

                    string restore_key = string.Empty;
                    // Without a restore control the rest of the restore statistics, including the
                    // saved restore times, is skipped.
                    if (this.restoreControl == null) {
                        return;
                    }
                    string type = string.Empty;
                    // Other file types leave restore_key empty, and no file-source value is sent.
                    switch (this.restoreControl.FileType)
                    {
                        case BackupFileType.BlackBerry:
                            restore_key = "Restore_BlackberryFile";
                            break;
                        case BackupFileType.SyroMex:
                            restore_key = "Restore_MobileTransFile";
                            break;
                        case BackupFileType.iTunesBackup:
                            restore_key = "Restore_iTunesFile";
                            break;
                        case BackupFileType.iTunesMusic:
                            restore_key = "Restore_iTunesMusicFile";
                            break;
                        case BackupFileType.iCloud:
                            restore_key = "Restore_iCloudFile";
                            break;
                    }
                    if (!string.IsNullOrEmpty(restore_key))
                    {
                        Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("RestoreFileSource", restore_key);
                    }

                    if (this.restoreControl.FileType == BackupFileType.iTunesBackup)
                    {
                        // 1971-01-01 marks that no earlier restore of the other kind was recorded,
                        // so no interval is reported.
                        if (ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesMusicTime != new DateTime(1971, 01, 01)) {	

                            CollectiTunesRestoreTime(ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesMusicTime, "iTunesMusicHowLongiTunesFile",
                                new string[]{"MusicRestoreFileSameDay","MusicRestoreFile3Day","MusicRestoreFileAfter3Day"});


                        }
                        // The time of this restore is saved so that a later restore of the other
                        // iTunes kind can report how long after it came.
                        ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesTime = DateTime.Now;

                    }
                    else if (this.restoreControl.FileType == BackupFileType.iTunesMusic)
                    {
                        if (ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesTime != new DateTime(1971, 01, 01))
                        {

                            CollectiTunesRestoreTime(ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesTime, "iTunesFileHowLongiTunesMusic",
                                new string[]{"FileRestoreMusicSameDay","FileRestoreMusic3Day","FileRestoreMusicAfter3Day"});


                        }
                        ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesMusicTime = DateTime.Now;
                    }
                }
            }
        }

		
		/// <summary>
		/// Lists up to five contact names from the device for the trial window. The contacts are
		/// loaded first if needed, and the list is empty when the manager is null or copying is not
		/// allowed.
		/// </summary>
		private NSArray GetTrialContacts(IMobileDevice device,bool CanCopy)
        {
            NSMutableArray contacts = new NSMutableArray();
            if (device.ContactManager == null)
            { 
            
            }
            else
            {
                if (device.ContactManager.SyncState != SyncState.Loaded)
                {
                    // WaitDone blocks the calling thread until the contacts finish loading.
                    IAsyncTask asyncTask = device.ContactManager.Load(null, null);
                    asyncTask.WaitDone();
                }

                //only get the first five contacts.
                int copyTotalCount = !CanCopy ? 0 : 5;

                // Example: 3 contacts give 3 entries and 12 contacts give 5.
                int count = device.ContactManager.Contacts.Count < copyTotalCount ? device.ContactManager.Contacts.Count : copyTotalCount;

                for (int i = 0; i < count; i++)
                {
                    IContact iContact = device.ContactManager.Contacts[i];
                    string contactName = iContact.FullName;
                    // Contacts without a name are listed by their first phone number, then by
                    // their first email; with neither, the name stays empty.
                    if (string.IsNullOrEmpty(contactName))
                    {
                        if (iContact.PhoneNumbers.Count > 0)
                        {
                            contactName = iContact.PhoneNumbers[0].Value;
                        }
                        else if (iContact.Emails.Count > 0)
                        {
                            contactName = iContact.Emails[0].Value;
                        }
                    }
                    contacts.Add(new NSString(contactName));
                }
            }
            return contacts;
        }
	

        /// <summary>
        /// Lists the selected content kinds in a fixed order, App first and Video last. Example:
        /// Contacts and SMS selected give their two enum numbers as strings, Contact before SMS.
        /// </summary>
        private NSArray GetSelectedContent()
        {
            // false is passed only so the trial rule does not change the erase flag; the content
            // flags do not depend on it.
            TransferParam param = this.GetTransferParam(false);
            NSMutableArray array = new NSMutableArray();
            if (param.AppNeedTransfer)
            {
                // Each selected content kind is passed to the clear-data alert as its enum number
                // in string form.
                array.Add(new NSString(string.Format("{0}", (int)TransferContent.App)));
            }
            if (param.CallLogNeedTransfer)
            {
                array.Add(new NSString(string.Format("{0}", (int)TransferContent.CallLog)));
            }
            if (param.ContactNeedTransfer)
            {
                array.Add(new NSString(string.Format("{0}", (int)TransferContent.Contact)));
            }
            if (param.CalendarNeedTransfer)
            {
                array.Add(new NSString(string.Format("{0}", (int)TransferContent.Calendar)));
            }
            if (param.MusicNeedTransfer)
            {
                array.Add(new NSString(string.Format("{0}", (int)TransferContent.Music)));
            }
            if (param.PhotoNeedTransfer)
            {
                array.Add(new NSString(string.Format("{0}", (int)TransferContent.Photo)));
            }
            if (param.SMSNeedTransfer)
            {
                array.Add(new NSString(string.Format("{0}", (int)TransferContent.SMS)));
            }
            if (param.VideoNeedTransfer)
            {
                array.Add(new NSString(string.Format("{0}", (int)TransferContent.Video)));
            }
            return array;
        }

        /// <summary>
        /// True once an unregistered user has accepted a trial copy.
        /// </summary>
        public bool HasTryCopyInTrial
        {
            get { return this.hasTryCopyInTrial; }
        }

        /// <summary>
        /// Asks the destination slot to switch to another attached phone; the sender must be a
        /// DeviceConnectController.
        /// </summary>
        public void lbMorethanTwoPhone_DoubleClick(object sender, EventArgs e)
        {
            this.OnSwitchDeviceClick(destDeviceControl, e);
        }
        #region oneclick Switch device event
        /// <summary>
        /// The sender is cast to DeviceConnectController and told which phones are in use, so it
        /// can switch to one outside both slots.
        /// </summary>
        private void OnSwitchDeviceClick(object sender, EventArgs e)
        {
            int iPhoneCount = DeviceManager.Devices.Count;

            // Switching is offered only when more than two phones are connected, with BlackBerry
            // included in the count.
            if (iPhoneCount > 2)
            {
                DeviceConnectController controller = (DeviceConnectController)sender;
                controller.SwitchToAnotherDevice(this.sourceDeviceControl.Device, this.destDeviceControl.Device);
            }
        }
        #endregion

        /// <summary>
        /// Forces a full statistics reload for the current pair.
        /// </summary>
        private void miRefreshContent_Click(object sender, EventArgs e)
        {
            this.LoadStatisticsInfo(true);
        }

        /// <summary>
        /// True only for an iOS phone whose expected interface status is Unknown.
        /// </summary>
        private bool isUnknownIOSDevice(IMobileDevice iDevice)
        {
            if (iDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS && iDevice.DeviceInfo.ExpectInterfaceStatus == DeviceInterfaceStatus.Unknown)
                return true;
            else
            {
                return false;
            }
        }

        #region EventHandler
        /// <summary>
        /// Ends the sheet of the closing window. The sender is expected to be an NSNotification
        /// whose Object is that window, and windows not named here are ignored.
        /// </summary>
        public void ModalWindowWillClose(object sender, EventArgs e)
        {
            NSNotification notification = sender as NSNotification;
            NSWindow window = notification.Object as NSWindow;
            // The trial sheet ends with the status code the trial window reports, which
            // btnCopy_Click reads as the answer.
            if (window == trialWnd)
            {
                NSApplication.SharedApplication.EndSheet(window,transUI.TrialLimitWindowStatusCode());
            }
            else if( window == transUI.AndroidAuthorizeTipWindow 
                   ||window == transUI.AndroidRecommendationWindow 
                   ||window == transUI.iOSRecommendationWindow 
                   ||window == transUI.USBDebugTipWindow 
                   ||window == transUI.AndroidReconnectTipWindow
                   ||window == transUI.LGPTPWindow)
            {
                // The tip and recommendation windows end their sheets without a status code.
                NSApplication.SharedApplication.EndSheet(window);
            }
            else if (window == this.transUI.ConnectWindow)
            {
                  // Closing the main connection window quits the application.
                  NSApplication.SharedApplication.Terminate(this);
            }
        }

        /// <summary>
        /// Before the playlist selection changes, the music item of the restore device's list is
        /// marked as not updating.
        /// </summary>
        public void SelectedPlaylistItemWillChange(RestoreControl ctl)
        {
            TransferItemList list = this.transStatistician.getTransferItemListByDevice(ctl.Device);
            if (list != null)
            {
                list.StMusic.ItemUpdateState = UpdateState.None;
            }
        }

        /// <summary>
        /// Stores the new count of selected music items and shows the selected byte size as text
        /// from GetFileSizeStr.
        /// </summary>
        public void SelectedPlaylistItemDidChange(RestoreControl ctl, int count, long size)
        {
            TransferItemList list = this.transStatistician.getTransferItemListByDevice(ctl.Device);
            if (list != null)
            {
                list.StMusic.TotalCount = count;
            }
            this.transUI.SetiTunesMusicSelectSize(TransferUtils.GetFileSizeStr(size,1000));
        }

        /// <summary>
        /// As with playlist changes, the music item is marked as not updating before the reset.
        /// </summary>
        public void MusicStateWillReset(RestoreControl ctl)
        {
            TransferItemList list = this.transStatistician.getTransferItemListByDevice(ctl.Device);
            if (list != null)
            {
                list.StMusic.ItemUpdateState = UpdateState.None;
            }
        }

        public void MusicStateDidReset(RestoreControl ctl)
        {

        }

        /// <summary>
        /// Shows the encryption alert for BlackBerry or iTunes backups; other file types show
        /// nothing.
        /// </summary>
        public void ShowBackupFileEncryptedAlert(RestoreControl ctl,BackupFileType type)
        {
            //is blackberry
            if (type == BackupFileType.BlackBerry)
            {
                NSAlert alert = this.transUI.CommonAlert(TransferAlertID.BlackBerryEncryptionID);
                alert.RunModal();
            }
            if (type == BackupFileType.iTunesBackup)
            {
                NSAlert alert = this.transUI.CommonAlert(TransferAlertID.iTunesBackupEncryptionID);
                alert.RunModal();
            }
        }

        /// <summary>
        /// Warns that iTunes is open, in a modal alert that blocks until dismissed.
        /// </summary>
        public void ShowiTunesOpenedAlert (RestoreControl ctl)
        {
            NSAlert alert = this.transUI.CommonAlert(TransferAlertID.iTunesisOpenID);
            alert.RunModal ();
        }

        public void UpdateRestoreData(RestoreControl ctl,NSArray restoreData)
        {
            if (restoreData == null)
            {
                // A null result is sent as an empty array, so the UI always receives a list.
                restoreData = new NSArray();
            }
            // Restore data may arrive on a worker thread, so the UI is updated asynchronously on
            // the main thread.
            this.BeginInvokeOnMainThread(() => {
                this.transUI.SetRestoreData(restoreData);
            });
        }

        /// <summary>
        /// Restore-control callbacks reach the same reset and load logic as the phone slots; this
        /// one resets without force.
        /// </summary>
        public void ResetStatisticsInformation(RestoreControl ctl)
        {
            this.ResetStatisticsInfo(false);
        }
        /// <summary>
        /// Reloads statistics without forcing, for a restore selection that changed.
        /// </summary>
        public void ReloadStatisticsInformation(RestoreControl ctl)
        {
            this.LoadStatisticsInfo(false);
        }

        /// <summary>
        /// The overload lets the restore control choose whether the reload is forced.
        /// </summary>
        public void ReloadStatisticsInformation(RestoreControl ctl,bool forceReload)
        {
            this.LoadStatisticsInfo(forceReload);
        }

        /// <summary>
        /// The music row is shown as loading before the music counts are reloaded.
        /// </summary>
        public void ReloadMusicStatisticsInformation(RestoreControl ctl, bool forceReload)
        {
            this.transUI.SetContentState(TransferContent.Music, TransferContentState.Load);
            this.LoadMusicStaticsInfo(forceReload);
        }

        /// <summary>
        /// Passes the BlackBerry account request to the UI so the user can enter the backup
        /// password.
        /// </summary>
        public void GetBlackBerryPasswordWithAccount(RestoreControl ctl, string account, string password)
        {
            this.transUI.getBlackBerryPasswordWithAccount(account, password);
        }

        /// <summary>
        /// Forwards the decrypt or password result, with its error code and key, to the UI.
        /// </summary>
        public void BB10PasswordValidOrBackupDecryptFinished(RestoreControl ctl, int errorCode,bool pwIsValid, string key)
        {
            this.transUI.BB10PasswordValidOrBackupDecryptFinished(errorCode,pwIsValid,key);
            
        }

        #endregion

    }
}
