/*
 * Keeps a backed-up device's identity in memory and moves it between that object and the
 * DeviceInfo.list property-list file in the archive. Load reads the file once and fills both the
 * raw key/value dictionary and the typed fields inherited from DeviceInfoContent. Save hands the
 * object to the file manager, serialized through the DeviceInfoContent type. Assign copies every
 * field and the dictionary from another IDeviceInfo. The USB, driver and battery members give
 * fixed answers, since a backup has no live hardware behind it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.GZip;
using System.Xml.Serialization;
using System.Diagnostics;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Device identity held in the archive as a property-list file, with the raw dictionary kept
    /// alongside the typed fields.
    /// </summary>
    internal class DeviceInfo : Serialization.DeviceInfoContent, IBackupDeviceInfo, IDeviceInfo
    {
        /// <summary>
        /// One name is shared by OnLoadWork, which looks it up in the archive, and OnSaveWork,
        /// which writes it, so both work on the same entry.
        /// </summary>
        const string DeviceInfoListFileName = "DeviceInfo.list";

        BackupDevice device;
        DeviceNodeInfo deviceNode;

        /// <summary>
        /// A load swaps in a new dictionary instead of refilling this one, so a reference taken
        /// earlier from DeviceInfoDict keeps the old contents.
        /// </summary>
        protected DeviceInfoDictionary dict = new DeviceInfoDictionary();

        public DeviceInfo(BackupDevice device)
        {
            this.device = device;
            this.deviceNode = new DeviceNodeInfo();

            // Only these two start as empty strings; every other inherited field keeps its base
            // default until a load or Assign.
            Model = String.Empty;
            Manufacturer = String.Empty;
        }

        public void LoadBaseInfo(DeviceBaseInfo baseInfo)
        {
        }

        public void Assign(IDeviceInfo source)
        {
            // Every value goes through this class's own setters. OSPlatform therefore stays Host,
            // and OSVersionCode is cut to two parts, so a source reporting 4.2.1 ends up as "4.2".
            Id = source.Id;
            PSN = source.PSN;
            DisplayName = source.DisplayName;
            CustomName = source.CustomName;
            Alias = source.Alias;
            Manufacturer = source.Manufacturer;
            Brand = source.Brand;
            Model = source.Model;
            Carrier = source.Carrier;
            PhoneNumber = source.PhoneNumber;
            SerialNumber = source.SerialNumber;
            WiFiAddress = source.WiFiAddress;
            IMEI = source.IMEI;
            IMSI = source.IMSI;
            OSPlatform = source.OSPlatform;
            OSVersion = source.OSVersion;
            OSVersionCode = source.OSVersionCode;
            FirmwareVersion = source.FirmwareVersion;
            SmallIcon = source.SmallIcon;
            LargeIcon = source.LargeIcon;
            ScreenSize = source.ScreenSize;
            Language = source.Language;
            Country = source.Country;
            Baseband = source.Baseband;
            Bootloader = source.Bootloader;
            BatteryLevel = source.BatteryLevel;
            HasRoot = source.HasRoot;

            // Clearing first drops keys the source lacks. The indexer then writes each source
            // pair, replacing the value if a key was already there.
            dict.Clear();
            foreach (KeyValuePair<string, object> item in source.DeviceInfoDict)
            {
                dict[item.Key] = item.Value;
            }
        }

        #region IDeviceInfo Members

        /// <summary>
        /// There is no physical interface to match, so this returns false with every output set to
        /// empty or zero.
        /// </summary>
        public bool GetExpectInterfaceCompat(out Guid classGuid, out int classId, out int subClassId, out int protId)
        {
            classGuid = Guid.Empty;
            classId = 0;
            subClassId = 0;
            protId = 0;

            return false;
        }

        public IDeviceNodeInfo FindExpectInterface()
        {
            return null;
        }

        public DeviceNodeStatus ExpectInterfaceStatus
        {
            // A fixed Installed status, so callers never treat the backup as waiting for a driver.
            get { return DeviceNodeStatus.Installed; }
        }

        public IDeviceNodeInfo DeviceNode
        {
            get { return deviceNode; }
        }

        public IDeviceInfoDictionary DeviceInfoDict
        {
            get { return dict; }
        }

        public BatteryStatus BatteryStatus { get; private set; }

        public event BatteryNotifyEventHandler BatteryNotification
        {
            // Empty accessors throw subscribed handlers away, so they are never called.
            add { }
            remove { }
        }

        /// <summary>
        /// Stored as a string. Set keeps only the first two parts, so 4.2.1 is stored as "4.2". Get
        /// throws if the stored text is not a valid version.
        /// </summary>
        public Version OSVersionCode
        {
            get { return new Version(base.OSVersionCode); }
            set { base.OSVersionCode = value.ToString(2); }
        }

        public bool IsUnknown { get; private set; }

        public DeviceDriverInstallState DriverInstallState { get; set; }

        #endregion

        #region IMobileInfo Members

        public DateTime AddedTime
        {
            // Both times come from the archive itself, not from fields stored in the file.
            get { return device.Archive.CreationTime; }
        }

        public DateTime ModifiedTime
        {
            get { return device.Archive.ModifiedTime; }
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The task runs OnLoadWork and passes its true or false result on to the caller's
            // callback.
            AsyncTask task = new AsyncTask(OnLoadWork, null, callback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// A missing file sets the error state instead of throwing. The Loaded event is raised in
        /// both cases, before the result is returned.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, object userState)
        {
            Backup.Archive.ArchiveFileInfo file = device.Archive.GetFileInfo(DeviceInfoListFileName);
            if (file.Exists)
            {
                using (Stream stream = file.OpenRead())
                {
                    // The stream is opened once and parsed once. The using block closes it before
                    // the state is set.
                    NSDictionary rootDict = NSDictionary.FromStream(stream);
                    // The raw dictionary is replaced before the typed fields are filled from the
                    // same root, so both views show the same file.
                    dict = new DeviceInfoDictionary(rootDict);
                    PListSerializer ps = new PListSerializer();
                    ps.Deserialize(rootDict, this, typeof(Serialization.DeviceInfoContent));
                }
                // The state is set before Loaded is raised, so handlers that read SyncState see
                // the outcome of this load.
                SyncState = SyncState.Completed;
            }
            else
            {
                SyncState = SyncState.Error;
            }

            bool result = SyncState == SyncState.Completed;

            // The cast to BaseAsyncTask is needed to build completion arguments that carry the
            // result.
            OnLoad(((BaseAsyncTask)task).GetCompletedEventArgs(result));

            return result;
        }

        public event SyncCompletedHandler Loaded;

        private void OnLoad(SyncCompletedEventArgs e)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null call.
            SyncCompletedHandler handler = Loaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler Changed;

        private void OnChanged(EventArgs e)
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this,e);
            }
        }

        #endregion

        #region IMobileSync Members

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = new AsyncTask(OnSaveWork, null, callback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Exceptions are logged and turned into a false result, so the task always finishes with a
        /// true or false outcome.
        /// </summary>
        private bool OnSaveWork(AsyncTask task, object userState)
        {
            try
            {
                // The DeviceInfoContent type is passed explicitly, so the file manager serializes
                // the object through that type.
                return device.FileManager.SavePList(DeviceInfoListFileName, typeof(Serialization.DeviceInfoContent), this);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Save DeviceInfo Error: " + ex.Message);
                return false;
            }
        }

        public SyncState SyncState { get; private set; }

        public int SyncVersion { get; private set; }

        #endregion

        #region IMobilePlatform Members

        public MobilePlatformID OSPlatform
        {
            // Always reports Host; the setter ignores the value, so Assign does not change it.
            get { return MobilePlatformID.Host; }
            set { }
        }

        public MobileSyncSupports SyncSupports
        {
            // Both read and write are reported, which matches Load and Save both being
            // implemented.
            get { return MobileSyncSupports.Read | MobileSyncSupports.Write; }
        }

        #endregion
    }
}
