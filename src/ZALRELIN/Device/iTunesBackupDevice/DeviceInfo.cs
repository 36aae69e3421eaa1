/*
 * Describes the phone a backup came from by mapping the fields of a deserialized Info.plist onto
 * IIOSDeviceInfo properties, while values the backup cannot give come back as null, fixed values
 * or defaults. Load runs OnLoadWork on an AsyncTask, which reads Info.plist through the device's
 * FileManager only when readInfo was set, then marks the state Loaded, bumps SyncVersion and
 * raises Loaded. Until a load succeeds, info is an empty InfoPList, so every property read from it
 * returns null instead of throwing. Handlers given to Changed and BatteryNotification are dropped,
 * so those events never reach anyone.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The phone a backup was made of, as the backup's Info.plist describes it. The iTunes library
    /// of music mode has no such file and loads with empty values.
    /// </summary>
    internal class DeviceInfo : IIOSDeviceInfo
    {
        /// <summary>
        /// Gives the FileManager that reads Info.plist and the manifest Version behind
        /// OSVersionCode.
        /// </summary>
        private iTunesBackupDevice device;
        private bool readInfo;
        /// <summary>
        /// Starts empty so the getters return null before a load, or when readInfo is false, rather
        /// than failing on a null reference.
        /// </summary>
        private InfoPList info = new InfoPList();

        /// <param name="readInfo">Whether to read the backup's Info.plist.</param>
        public DeviceInfo(iTunesBackupDevice device, bool readInfo)
        {
            this.device = device;
            this.readInfo = readInfo;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // The work runs in OnLoadWork; completed and userState are handed to the task.
            AsyncTask task = new AsyncTask(OnLoadWork, null, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// A backup without Info.plist fails to load.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, object userState)
        {
            if (readInfo)
            {
                // The cast needs device.FileManager to be this FileManager class; a null result is
                // treated as failure.
                InfoPList loaded = ((FileManager)device.FileManager).LoadPList<InfoPList>("Info.plist");
                if (loaded == null)
                {
                    // On failure info keeps its old value, SyncVersion is not bumped and Loaded is
                    // not raised; the false goes back to the task.
                    SyncState = SyncState.Error;
                    return false;
                }
                // Replaced only on success, so a failed reload leaves the earlier values in place.
                info = loaded;
            }
            SyncState = SyncState.Loaded;
            // Counts successful loads: 0 before any, 1 after the first, so a caller can tell a
            // reload happened.
            SyncVersion++;
            // Copies the event so an unsubscribe between the null check and the call cannot leave
            // a null handler.
            SyncCompletedHandler handler = Loaded;
            if (handler != null)
            {
                // Loaded is raised from inside the work, before it returns true.
                handler(this, task.GetCompletedEventArgs(true));
            }
            return true;
        }

        /// <summary>
        /// Set only by OnLoadWork, to Error or Loaded.
        /// </summary>
        public SyncState SyncState { get; private set; }

        public int SyncVersion { get; private set; }

        /// <summary>
        /// Read only: nothing here writes back to the backup.
        /// </summary>
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        public string Id
        {
            get { return info.UniqueIdentifier; }
        }

        public string PSN
        {
            get { return info.SerialNumber; }
        }

        public string DisplayName
        {
            get { return info.DeviceName; }
        }

        /// <summary>
        /// Only stored; nothing in this class sets or reads it.
        /// </summary>
        public string CustomName { get; set; }

        /// <summary>
        /// Same value as DisplayName, the Device Name key.
        /// </summary>
        public string Alias
        {
            get { return info.DeviceName; }
        }

        public string Manufacturer
        {
            get { return "Apple"; }
        }

        public string Brand
        {
            get { return "Apple"; }
        }

        public string Model
        {
            get { return info.ProductType; }
        }

        /// <summary>
        /// "iPhone" for the product type "iPhone8,1".
        /// </summary>
        public string DeviceClassName
        {
            // TrimEnd strips only trailing digits and commas, so "iPad13,16" gives "iPad"; null
            // when there is no product type, as in music mode.
            get { return info.ProductType == null ? null : info.ProductType.TrimEnd("0123456789,".ToCharArray()); }
        }

        /// <summary>
        /// Whether iTunes encrypts the phone's backups, as the program last asked (0: not asked, or no).
        /// </summary>
        public int EncryiTunesBackupFlag { get; set; }

        /// <summary>
        /// Carrier and the other values Info.plist does not hold return null, Size.Empty, Unknown
        /// or false.
        /// </summary>
        public string Carrier
        {
            get { return null; }
        }

        public string PhoneNumber
        {
            get { return info.PhoneNumber; }
        }

        public string SerialNumber
        {
            get { return info.SerialNumber; }
        }

        public string WiFiAddress
        {
            get { return null; }
        }

        public string IMEI
        {
            get { return info.IMEI; }
        }

        public string IMSI
        {
            get { return null; }
        }

        public MobilePlatformID OSPlatform
        {
            get { return MobilePlatformID.iOS; }
        }

        public string OSVersion
        {
            get { return info.ProductVersion; }
        }

        /// <summary>
        /// The version the backup's manifest names (7.0 when it names none).
        /// </summary>
        public Version OSVersionCode
        {
            // Unlike OSVersion, which is Info.plist's Product Version text, this comes from the
            // device object.
            get { return device.Version; }
        }

        public string FirmwareVersion
        {
            get { return info.BuildVersion; }
        }

        public string SmallIcon
        {
            get { return null; }
        }

        public string LargeIcon
        {
            get { return null; }
        }

        public Size ScreenSize
        {
            get { return Size.Empty; }
        }

        public string Language
        {
            get { return null; }
        }

        public string Country
        {
            get { return null; }
        }

        public string Bootloader
        {
            get { return null; }
        }

        public string Baseband
        {
            get { return null; }
        }

        public string BatteryLevel
        {
            get { return null; }
        }

        public BatteryStatus BatteryStatus
        {
            get { return BatteryStatus.Unknown; }
        }

        public bool HasRoot
        {
            get { return false; }
        }

        public bool IsUnknown
        {
            get { return false; }
        }

        public DeviceDriverInstallState DriverInstallState { get; set; }

        /// <summary>
        /// Ignores baseInfo; the values here come only from Info.plist.
        /// </summary>
        public void LoadBaseInfo(DeviceBaseInfo baseInfo)
        {
        }

        /// <summary>
        /// Returns false with every out value zero or empty, so no expected USB interface is
        /// described.
        /// </summary>
        public bool GetExpectInterfaceCompat(out Guid classGuid, out int classId, out int subClassId, out int protId)
        {
            classGuid = Guid.Empty;
            classId = 0;
            subClassId = 0;
            protId = 0;
            return false;
        }

        /// <summary>
        /// A backup has no device node; DeviceManager's removal loop skips devices whose node is
        /// null.
        /// </summary>
        public IDeviceNodeInfo DeviceNode
        {
            get { return null; }
        }

        public IDeviceInfoDictionary DeviceInfoDict
        {
            get { return null; }
        }

        public IDeviceNodeInfo FindExpectInterface()
        {
            return null;
        }

        public DeviceNodeStatus ExpectInterfaceStatus
        {
            // Reported OK without any interface lookup.
            get { return DeviceNodeStatus.OK; }
        }

        public event SyncCompletedHandler Loaded;

        /// <summary>
        /// Empty accessors discard the handler, so Changed never fires; BatteryNotification below
        /// works the same way.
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

        /// <summary>
        /// The keys of a backup's Info.plist.
        /// </summary>
        public class InfoPList
        {
            /// <summary>
            /// The XmlElement names give the Info.plist keys, which hold spaces; IMEI has no
            /// attribute, so its field name is its key.
            /// </summary>
            [XmlElement("Device Name")]
            public string DeviceName;
            [XmlElement("Product Type")]
            public string ProductType;
            [XmlElement("Product Version")]
            public string ProductVersion;
            [XmlElement("Build Version")]
            public string BuildVersion;
            [XmlElement("Serial Number")]
            public string SerialNumber;
            [XmlElement("Unique Identifier")]
            public string UniqueIdentifier;
            [XmlElement("Phone Number")]
            public string PhoneNumber;
            public string IMEI;
        }
    }
}
