using System;
using System.Linq;
using System.Drawing;
using System.IO;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Presents an unpacked BlackBerry 10 backup file as a connected device. Every data source is
	/// read from packetInfo.UnzipDirPath.
	/// </summary>
	class BlackBerry10Device : IMobileDevice
	{
		BB10BackupFileInfo packetInfo;

		public BlackBerry10Device(BB10BackupFileInfo fileInfo)
		{
			packetInfo = fileInfo;
			// The DeviceInfo getter creates deviceInfo on first use, so the null check always
			// passes and the field is set before the OS version is copied in.
			this.versionKind = fileInfo.ReadKind;
			if (this.DeviceInfo != null)
				this.deviceInfo.OSVersion = fileInfo.OsVersion;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		void Dispose(bool disposing)
		{
			if (disposing)
			{
			}
		}

		/// <summary>
		/// Begins an asynchronous connection.
		/// </summary>
		/// <param name="callback">The <see cref="T:System.AsyncCallback"/> delegate.</param>
		/// <param name="state">An object containing state information for this request.</param>
		/// <seealso cref="M:EndConnect(IAsyncTask,System)"/>
		public IAsyncTask BeginConnect(AsyncCallback callback, object state)
		{
			// Runs Connect on the task, kept in curTask so CancelConnect can cancel it.
			AsyncTask task = new AsyncTask(this.ConnectWork, null, callback, state);
			curTask = task;
			task.Start();
			return task;
		}

		/// <summary>Performs the work of connecting to the device.</summary>
		/// <param name="task">A IAsyncTask instance.</param>
		/// <param name="userState">A userSate object (should be null).</param>
		/// <returns>true if the connection was successful; otherwise, false.</returns>
		bool ConnectWork(AsyncTask task, object userState)
		{
			return this.Connect();
		}

		/// <summary>Begins the process of cancelling the operation to connect to the device.</summary>
		public void CancelConnect()
		{
			IAsyncTask task = curTask;
			if (task != null)
				task.Cancel();
			curTask = null;
		}

		/// <summary>Completes the process of connecting to the device.</summary>
		/// <remarks>The method blocks until the process of connecting to the device has completed.</remarks>
		/// <param name="task">A IAsyncTask instance created by the BeginConnect method.</param>
		/// <param name="isCancel">Set true to cancel the operation; otherwise, false.</param>
		/// <seealso cref="M:BeginConnect(AsyncCallback,System)"/>
		/// <seealso cref="M:CancelConnect"/>
		public void EndConnect(IAsyncTask task, bool isCancel)
		{
			if (isCancel)
				task.Cancel();
			else
				task.WaitDone();
		}

		/// <summary>Connects to the device.</summary>
		/// <returns>Returns true if the device has been successfully connected, otherwise false.</returns>
		public bool Connect()
		{
			// Connecting means loading the saved device info from the backup. The status becomes
			// Connected only if that load succeeds.
			IAsyncTask task = ((IMobileReadSync)this.DeviceInfo).Load(null, null);
			bool ret = task.WaitDone();
			if (ret)
				status = DeviceConnectionStatus.Connected;
			task = null;
			return ret;
		}

		public DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			// A backup file is reported online only while it still exists at its path. Otherwise
			// it is reported busy.
			if (!string.IsNullOrEmpty(packetInfo.FilePath))
			{
				if (File.Exists(packetInfo.FilePath))
				{
					return DeviceConnectPrepareStatus.DeviceOnline;
				}
			}
			return DeviceConnectPrepareStatus.DeviceBusy;
		}

		/// <summary>Begins the process of disconnecting from the device.</summary>
		/// <returns>It always returns true.</returns>
		public bool DisConnect()
		{
			return true;
		}

		/// <summary>Ejects the device. Not supported for a backup file.</summary>
		/// <returns>It always returns false.</returns>
		public bool Eject()
		{
			return false;
		}

		/// <summary>Switches the device to Restore Mode.</summary>
		/// <returns>It always returns true.</returns>
		public bool EnterRestoreMode()
		{
			return true;
		}

		/// <summary>Switches the device to exit the Restore Mode.</summary>
		/// <returns>It always returns true.</returns>
		public bool LeaveRestoreMode()
		{
			return true;
		}

		/// <summary>Causes the Device to begin to reboot.</summary>
		/// <returns>Whether the reboot is successed.</returns>
		public bool Reboot()
		{
			return false;
		}

		/// <summary>Causes the Device to begin to shutdown.</summary>
		/// <returns>Whether the shutdown is successed.</returns>
		public bool Shutdown()
		{
			return false;
		}

		/// <summary>Begins the operation to wait until the device to be ready.</summary>
		/// <returns>A task that does nothing.</returns>
		public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object state)
		{
			return new DummyAsyncTask(null, null);
		}

		/// <summary>Capture current screenshot and return it as a Bitmap</summary>
		/// <returns>The image on the Device</returns>
		public Bitmap GetScreenshot()
		{
			return null;
		}

		internal SimSmsDB SimSMSDB
		{
			get
			{
				// Created on first access without a lock, so concurrent first calls may each build
				// their own instance.
				if (simSmsDB == null)
					simSmsDB = new SimSmsDB(packetInfo.UnzipDirPath);
				return simSmsDB;
			}
		}

		internal CalendarDB CalendarDB
		{
			get
			{
				if (calendarDB == null)
					calendarDB = new CalendarDB(packetInfo.UnzipDirPath, packetInfo.ReadKind);
				return calendarDB;
			}
		}

		internal MVPWCollectHelper MVPHelper
		{
			get
			{
				// This is the only lazily created member guarded by a lock, so one helper is
				// shared across threads.
				lock (mvpSyncObj)
				{
					if (mvpHelper == null)
						mvpHelper = new MVPWCollectHelper(packetInfo.UnzipDirPath);
					return mvpHelper;
				}
			}
		}

		/// <summary>Gets the address of the Device.</summary>
		/// <value>The address of the Device.</value>
		public string Address
		{
			// The unzip directory serves as the address. Assignments are ignored.
			get { return packetInfo.UnzipDirPath; }
			set	{ }
		}

		/// <summary>Gets the app manager.</summary>
		public IAppManager AppManager
		{
			get { return null; }
		}

		/// <summary>Gets the WipeManager.</summary>
		public IWipeManager WipeManager
		{
			get { return null; }
		}

		/// <summary>Gets the ScanManager.</summary>
		public IScanManager ScanManager
		{
			get { return null; }
		}

		/// <summary>Gets the calendar manager.</summary>
		public ICalendarManager CalendarManager
		{
			get
			{
				if (calendarManager != null)
					return calendarManager;
				calendarManager = new CalendarManager(this);
				return this.calendarManager;
			}
		}

		/// <summary>Gets the call manager.</summary>
		public ICallManager CallManager
		{
			get
			{
				if (this.callManager != null)
					return this.callManager;
				this.callManager = new CallManager(this, this.Address);
				return this.callManager;
			}
		}

		/// <summary>Gets a DeviceCapacitabilities instance. This is used for getting some information about this Devicetype.</summary>
		public DeviceCapacitabilities Capacitabilities
		{
			get
			{
				// Advertises calendar, call, contact, SMS and MMS support. Managers for music,
				// photo and video are still exposed, but they do not appear in these flags.
				return DeviceCapacitabilities.Supported | DeviceCapacitabilities.CASupportedMediaTypes |
					DeviceCapacitabilities.SupportCalendar | DeviceCapacitabilities.SupportCall |
					DeviceCapacitabilities.SupportContact | DeviceCapacitabilities.SupportMMS | 
					DeviceCapacitabilities.SupportSms;
			}
		}

		public DeviceConnectionMode ConnectionMode
		{
			get
			{
				return DeviceConnectionMode.File;
			}
		}

		/// <summary>Gets the contact manager.</summary>
		public IContactManager ContactManager
		{
			get
			{
				if (contactManager != null)
					return contactManager;
				contactManager = new ContactManager(this, this.Address);
				return contactManager;
			}
		}

		/// <summary>Gets the daemon manager.</summary>
		public IDaemonManager DaemonManager
		{
			get { return null; }
		}

		/// <summary>Gets the device info that has been saved before.</summary>
		/// <value>The device info manager.</value>
		public IDeviceInfo DeviceInfo
		{
			get 
			{
				if (deviceInfo == null)
					deviceInfo = new DeviceInfo(this);
				return deviceInfo;
			}
		}

		/// <summary>Gets the file manager.</summary>
		IFileManager IMobileDevice.FileManager
		{
			get { return null; }
		}

		public IFtpManager FtpManager
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>Gets a value indicating whether the Device is online.</summary>
		/// <value>
		/// 	<c>true</c> if the Device is online; otherwise, <c>false</c>.
		/// </value>
		public bool IsOnline
		{
			// Becomes true only after a successful Connect. DisConnect never resets it.
			get { return this.status == DeviceConnectionStatus.Connected; }
		}

		public bool IsBlockingEvents
		{
			get
			{
				return false;
			}
			set
			{
				
			}
		}

		/// <summary>Gets a value indicating whether the device is in re-storing Mode or not.</summary>
		/// <value>Whether the device is in the re-storing Mode or not</value>
		public bool IsRestoreMode
		{
			get
			{
				// Always reports restore mode, and EnterRestoreMode and LeaveRestoreMode do not
				// change that.
				return true;
			}
		}

		/// <summary>Gets a value indicating whether the Device has been mounted on a PC as an external storage.</summary>
		/// <value>Whether the Device is in External HD Mode or not</value>
		public bool IsStorageExists
		{
			get { return true; }
		}

		public IMediaLibManager MediaManager
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>Gets the music manager.</summary>
		public IMusicManager MusicManager
		{
			get
			{
				if (this.musicManager != null)
					return this.musicManager;
				this.musicManager = new MusicManager(this);
				return this.musicManager;
			}
		}

		/// <summary>Gets the photo manager.</summary>
		public IPhotoManager PhotoManager
		{
			get
			{
				if (this.photoManager != null)
					return this.photoManager;
				this.photoManager = new PhotoManager(this);
				return this.photoManager;
			}
		}

		/// <summary>Gets the port.</summary>
		/// <value>The port of the device.</value>
		public int Port
		{
			get { return 0; }
		}

		/// <summary>Gets the BBSMS manager.</summary>
		/// <value>The sms manager.</value>
		public ISmsManager SmsManager
		{
			get
			{
				if (smsManager != null)
					return smsManager;
				smsManager = new SMSManager(this);
				return smsManager;
			}
		}

		/// <summary>Gets the data statistics.</summary>
		public IDataStatistics Statistics
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>Gets the connection status of the Device.</summary>
		public DeviceConnectionStatus Status
		{
			get { return status; }
		}

		/// <summary>Gets the storage space infos of the device internal storages.</summary>
		public IStorageSpaceInfos StorageInfos
		{
			get
			{
				if (storageSpaceInfos != null)
					return storageSpaceInfos;
				storageSpaceInfos = new StorageSpaceInfos(this);
				return storageSpaceInfos;
			}
		}

		/// <summary>Gets the video manager.</summary>
		public IVideoManager VideoManager
		{
			get
			{
				if (this.videoManager != null)
					return this.videoManager;
				this.videoManager = new VideoManager(this);
				return this.videoManager;
			}
		}

		public IDeviceSettings Settings
		{
			get { throw new NotImplementedException(); }
		}

		public IRootManager RootManager
		{
			get { throw new NotImplementedException(); }
		}

		public IPrivacyManager PrivacyManager
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public IRootManager NewestRootManager
		{
			get
			{
				return null;
			}
		}

		#region events
		/// <summary>Occurs when the process of connecting the device is begun.</summary>
		public event EventHandler BeginConnected;

		/// <summary>Occurs when the connection step is changed while the device is being connected.</summary>
		public event ConnectionStepChangedEventHandler ConnectStepChanged;

		/// <summary>Occurs when the device has been connected.</summary>
		public event EventHandler Connected;

		/// <summary>Occurs when the device has been disconnected.</summary>
		public event EventHandler DisConnected;

		/// <summary>Occurs after the process of connecting the device is completed.</summary>
		public event EventHandler EndConnected;

		/// <summary>Occurs when the device has been entered the Restore Mode.</summary>
		public event EventHandler EnteredRestoreMode;

		/// <summary>Occurs when the device has been leaved the Restore Mode.</summary>
		public event EventHandler LeavedRestoreMode;

		/// <summary>Occurs when the device gets a signal to reboot.</summary>
		public event EventHandler Rebooting
		{
			// Handlers are discarded, because a backup file never reboots or shuts down.
			add	{}
			remove  {}
		}

		/// <summary>Occurs when the device gets a signal to shutdown.</summary>
		public event EventHandler Shutdowning
		{
			add { }
			remove { }
		}
		event DeviceShutdowningEventHandler IMobileDevice.Shutdowning
		{
			add { }
			remove { }
		}

		/// <summary>Occurs after the software on the device receives the reboot signal and before the operation is done.</summary>
		public event EventHandler BeginReboot;
		/// <summary>Occurs after rebooting finished and the software is restart.</summary>
		public event EventHandler EndReboot;

		/// <summary>Occurs after the software on the device receives the reboot signal and before the operation is done.</summary>
		protected void OnBeginReboot(EventArgs e)
		{
			if (BeginReboot != null)
				BeginReboot(this, e);
		}
		/// <summary>Occurs after rebooting finished and the software is restart.</summary>
		protected void OnEndReboot(EventArgs e)
		{
			if (EndReboot != null)
				EndReboot(this, e);
		}

		/// <summary>Call all event will reboot event.</summary>
		/// <param name="sender"></param><param name="e"></param>
		public void WillReboot(object sender, EventArgs e)
		{
			this.OnBeginReboot(e);
		}

		/// <summary>Call all event rebooting finished.</summary>
		/// <param name="sender"></param><param name="e"></param>
		public void RebootFinished(object sender, EventArgs e)
		{
			this.OnEndReboot(e);
		}

		#endregion

		public bool IsAuth()
		{
			throw new NotImplementedException();
		}

		#region Fields

		DeviceConnectionStatus status = DeviceConnectionStatus.Disconnected;
		IAsyncTask curTask;

		#endregion

		#region private fields

		DeviceInfo deviceInfo;
		StorageSpaceInfos storageSpaceInfos;
		object mvpSyncObj = new object();
		MVPWCollectHelper mvpHelper;
		CalendarDB calendarDB;
		SimSmsDB simSmsDB;

		CalendarManager calendarManager;
		MusicManager musicManager;
		VideoManager videoManager;
		SMSManager smsManager;
		PhotoManager photoManager;
		CallManager callManager;
		ContactManager contactManager;
		VersionKind versionKind;
		#endregion

		internal BB10BackupFileInfo PacketInfo
		{
			get { return packetInfo; }
		}

		public VersionKind BBVersion
		{
			get
			{
				return versionKind;
			}
		}
	}

}
