/*
 * Supplies device details for an iCloud backup by copying fields from the backup's directory info
 * when Load runs; before a load, or when loading is turned off, the copied string details stay
 * null. Load starts an AsyncTask whose work copies the fields, fills the info dictionary under
 * keys such as UUID and ProductType, marks the state Loaded, bumps SyncVersion and raises Loaded.
 * Details the backup cannot supply come back as fixed values: null strings, Apple as maker and
 * brand, iOS as platform, Size.Empty and OK for the interface status.
 */
using System;
using System.Drawing;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The phone an iCloud backup came from, as the backup's details name it (the sign-in that
    /// downloaded the backup hands them over with its folder).
    /// </summary>
    internal class DeviceInfo : IIOSDeviceInfo
    {
        private iCloudBackupDevice device;
        private bool loadBackupInfo;
        private SyncState syncState;
        /// <summary>
        /// Starts at 0 and grows by one per completed load, so a reader can tell whether details
        /// changed since it last looked.
        /// </summary>
        private int syncVersion;
        /// <summary>
        /// Filled only by a load with loadBackupInfo set; DeviceInfoDict hands out this same
        /// instance.
        /// </summary>
        private DeviceInfoDictionary dict = new DeviceInfoDictionary();

        /// <summary>
        /// loadBackupInfo: whether Load takes the details from the backup; else they stay empty.
        /// </summary>
        public DeviceInfo(iCloudBackupDevice device, bool loadBackupInfo)
        {
            this.device = device;
            this.loadBackupInfo = loadBackupInfo;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // The task runs OnLoadWork; the completed handler goes to the task, while Loaded is
            // raised separately from inside the work.
            AsyncTask task = new AsyncTask(OnLoadWork, null, completed, userState);
            task.Start();
            return task;
        }

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            // The backup info is fetched on every load, but fields are copied only under the flag;
            // a second load overwrites what the first copied.
            iCloudBackupInfo info = device.BackupDiretoryInfo;
            if (loadBackupInfo)
            {
                Id = info.UUID;
                PSN = info.SerialNumber;
                SerialNumber = info.SerialNumber;
                CustomName = info.DisplayName;
                Model = info.Model;
                IMEI = info.IMEI;
                OSVersionCode = info.Version;
                // A missing version leaves OSVersion null rather than an empty string.
                OSVersion = info.Version == null ? null : info.Version.ToString();
                // The dictionary mirrors the properties just set, plus LastBackupTime taken
                // straight from the backup info with no property of its own.
                dict["UUID"] = Id;
                dict["ProductVersion"] = OSVersion;
                dict["IMEI"] = IMEI;
                dict["DisplayName"] = CustomName;
                dict["SerialNumber"] = SerialNumber;
                dict["ProductType"] = Model;
                dict["LastBackupTime"] = info.BackupTime;
            }
            // State and version change even when loading is off and nothing was copied.
            syncState = SyncState.Loaded;
            syncVersion++;
            // Loaded fires on the task's worker, always with SyncResult.Success, error code 0 and
            // no error text.
            if (Loaded != null)
            {
                Loaded(this, new SyncCompletedEventArgs(userState, SyncResult.Success, 0, null));
            }
            // The work returns true on every path.
            return true;
        }

        public SyncState SyncState { get { return syncState; } }

        public int SyncVersion { get { return syncVersion; } }

        /// <summary>
        /// Read only: details are never written back to the backup.
        /// </summary>
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Read; } }

        public string Id { get; private set; }

        public string PSN { get; private set; }

        public string DisplayName
        {
            // Falls back to Model when CustomName is null or empty, e.g. CustomName "" and Model
            // "iPad11,3" gives "iPad11,3".
            get { return string.IsNullOrEmpty(CustomName) ? Model : CustomName; }
        }

        public string CustomName { get; set; }

        public string Alias { get { return CustomName; } }

        public string Manufacturer { get { return "Apple"; } }

        public string Brand { get { return "Apple"; } }

        public string Model { get; private set; }

        /// <summary>
        /// "iPhone" for the product type "iPhone8,1".
        /// </summary>
        public string DeviceClassName
        {
            // Trims digits and commas from the end only, e.g. "iPad11,3" gives "iPad"; a null
            // Model gives null.
            get { return Model == null ? null : Model.TrimEnd("0123456789,".ToCharArray()); }
        }

        /// <summary>
        /// Whether iTunes encrypts the phone's backups, as the program last asked (0: not asked, or no).
        /// </summary>
        public int EncryiTunesBackupFlag { get; set; }

        public string Carrier { get { return null; } }

        public string PhoneNumber { get { return null; } }

        public string SerialNumber { get; private set; }

        public string WiFiAddress { get { return null; } }

        public string IMEI { get; private set; }

        public string IMSI { get { return null; } }

        public MobilePlatformID OSPlatform { get { return MobilePlatformID.iOS; } }

        public string OSVersion { get; private set; }

        public Version OSVersionCode { get; private set; }

        /// <summary>
        /// Firmware is reported as the OS version string.
        /// </summary>
        public string FirmwareVersion { get { return OSVersion; } }

        public string SmallIcon { get { return null; } }

        public string LargeIcon { get { return null; } }

        /// <summary>
        /// The backup does not tell the screen's size.
        /// </summary>
        public Size ScreenSize { get { return Size.Empty; } }

        public string Language { get { return null; } }

        public string Country { get { return null; } }

        public string Bootloader { get { return null; } }

        public string Baseband { get { return null; } }

        public string BatteryLevel { get { return null; } }

        public BatteryStatus BatteryStatus { get { return BatteryStatus.Unknown; } }

        public bool HasRoot { get { return false; } }

        public bool IsUnknown { get { return false; } }

        /// <summary>
        /// Only stored; nothing in this class reads it.
        /// </summary>
        public DeviceDriverInstallState DriverInstallState { get; set; }

        /// <summary>
        /// Ignores its argument: details come only from Load.
        /// </summary>
        public void LoadBaseInfo(DeviceBaseInfo baseInfo)
        {
        }

        /// <summary>
        /// A backup folder has no USB interface.
        /// </summary>
        public bool GetExpectInterfaceCompat(out Guid classGuid, out int classId, out int subClassId, out int protId)
        {
            // Out parameters must be assigned before returning, so each gets an empty or zero
            // value.
            classGuid = Guid.Empty;
            classId = 0;
            subClassId = 0;
            protId = 0;
            return false;
        }

        /// <summary>
        /// No device node exists, yet ExpectInterfaceStatus below reports OK.
        /// </summary>
        public IDeviceNodeInfo DeviceNode { get { return null; } }

        public IDeviceInfoDictionary DeviceInfoDict { get { return dict; } }

        public IDeviceNodeInfo FindExpectInterface()
        {
            return null;
        }

        public DeviceNodeStatus ExpectInterfaceStatus { get { return DeviceNodeStatus.OK; } }

        public event SyncCompletedHandler Loaded;

        /// <summary>
        /// Accessors drop handlers, so Changed and BatteryNotification never reach subscribers.
        /// </summary>
        public event EventHandler Changed
        {
            add { }
            remove { }
        }

        public event BatteryNotifyEventHandler BatteryNotification
        {
            add { }
            remove { }
        }
    }
}
