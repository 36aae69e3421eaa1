/*
 * Describes a BB10 device from the backup its device object holds. Loading copies the PIN into Id,
 * SerialNumber and PSN, names the device after the file, and succeeds only if that file exists.
 * Load runs this as an AsyncTask and raises Loaded, while the USB members report no node and no
 * interface.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// The device facts of a BB10 backup: PIN and OS version from the backup file; loading succeeds
	/// while the file exists (the restore connects the device before the password unpacks it).
	/// </summary>
	class DeviceInfo : DeviceInfoField, IDeviceInfo
	{
		/// <summary>
		/// Source of PacketInfo, which is read anew on each load.
		/// </summary>
		BlackBerry10Device device;

		public DeviceInfo(BlackBerry10Device device)
		{
			this.device = device;
			OSPlatform = MobilePlatformID.BlackBerry;
			Manufacturer = "BlackBerry";
		}

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			AsyncTask task = new AsyncTask(OnLoadWork, null, completed, userState);
			task.Start();
			return task;
		}

		/// <summary>
		/// Runs as the task's work and returns its result, so a moved or deleted backup gives
		/// Error. SyncVersion rises on every run, failed or not.
		/// </summary>
		private bool OnLoadWork(AsyncTask task, object userState)
		{
			BB10BackupFileInfo info = device.PacketInfo;
			Id = SerialNumber = PSN = info.DevicePin;
			DisplayName = Path.GetFileNameWithoutExtension(info.Name);
			SyncState = File.Exists(info.FilePath) ? SyncState.Loaded : SyncState.Error;
			SyncVersion++;
			bool result = SyncState == SyncState.Loaded;
			SyncCompletedHandler handler = Loaded;
			if (handler != null)
			{
				handler(this, ((BaseAsyncTask)task).GetCompletedEventArgs(result));
			}
			return result;
		}

		public SyncState SyncState { get; private set; }

		public int SyncVersion { get; private set; }

		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.Read; }
		}

		/// <summary>
		/// An empty or null OSVersion gives null rather than 0.0; otherwise the string is parsed,
		/// e.g. "10.3" becomes 10.3.
		/// </summary>
		Version IDeviceInfo.OSVersionCode
		{
			get { return string.IsNullOrEmpty(OSVersion) ? null : new Version(OSVersion); }
		}

		public BatteryStatus BatteryStatus { get; private set; }

		public bool IsUnknown
		{
			get { return false; }
		}

		public DeviceDriverInstallState DriverInstallState { get; set; }

		public void LoadBaseInfo(DeviceBaseInfo baseInfo)
		{
		}

		public bool GetExpectInterfaceCompat(out Guid classGuid, out int classId, out int subClassId, out int protId)
		{
			classGuid = Guid.Empty;
			classId = 0;
			subClassId = 0;
			protId = 0;
			return false;
		}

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
			get { return DeviceNodeStatus.OK; }
		}

		public event SyncCompletedHandler Loaded;

		public event EventHandler Changed;

		/// <summary>
		/// Subscriptions are discarded, so no battery notice is ever delivered.
		/// </summary>
		public event BatteryNotifyEventHandler BatteryNotification
		{
			add { }
			remove { }
		}
	}
}
