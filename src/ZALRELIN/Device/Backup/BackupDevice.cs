/*
 * Presents a backup archive file as a mobile device, so callers of IMobileDevice can back up into
 * it or restore from it. The mode fixed at construction decides how the archive is opened and what
 * Connect checks. In restore mode Connect loads device info from the archive. In backup mode it
 * needs an archive that does not exist yet. Data managers are created on first access and are
 * given this device; the calendar lists, for example, reach the archive through its file manager.
 * Connect and DisConnect change the connection state kept in status, and Dispose cancels the async
 * channel and disposes the archive.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using ZALRELIN.Device.Backup.Archive;

namespace ZALRELIN.Device.Backup
{
	class BackupDevice : IMobileDevice, IDisposable
	{
		#region private Field

		/// <summary>
		/// Passed to the archive when InitArchive opens it; the second constructor takes it from
		/// the given archive instead.
		/// </summary>
		private string password;
		private BackupRestoreMode mode;
		private ArchiveInfo archive;
		private AsyncChannel asyncChannel;
		/// <summary>
		/// Set by EnterRestoreMode and cleared by LeaveRestoreMode; read only by IsRestoreMode and
		/// LeaveRestoreMode.
		/// </summary>
		private bool isRestoreMode;

		private DeviceConnectionStatus status = DeviceConnectionStatus.Disconnected;
		private DeviceInfo deviceInfo;
		private Statistics statistics;
		private StorageSpaceInfos storageSpaceInfos;
		private FileManager fileManager;
		private PhotoManager photoManager;
		private VideoManager videoManager;
		private AppManager appManager;
		private CalllogManager callLogManager;
		private ContactManager contactManager;
		private SMSManager smsManager;
		private MusicManager musicManager;
		private	CalendarManager calendarManager;
		/// <summary>
		/// The device-info load task that Connect waits on in restore mode, kept so CancelConnect
		/// can cancel it while Connect is blocked.
		/// </summary>
		private IAsyncTask curTask;

		#endregion

		#region Constructor

		/// <summary>
		/// Opens the archive at path itself, using the mode to choose read-write or read-only
		/// access.
		/// </summary>
		public BackupDevice(string path,string password,BackupRestoreMode mode)
		{
			this.password = password;
			this.mode = mode;
			this.asyncChannel = new AsyncChannel();
			this.InitArchive(path);
		}

		/// <summary>
		/// Uses an archive the caller has already opened, together with its password; Dispose will
		/// dispose this archive too.
		/// </summary>
		public BackupDevice(ArchiveInfo archiveInfo,BackupRestoreMode mode)
		{
			this.password = archiveInfo.Password;
			this.archive = archiveInfo;
			this.mode = mode;
			this.asyncChannel = new AsyncChannel();
		}

		#endregion

		#region Public event

		public event EventHandler BeginReboot;

		public event EventHandler EndReboot;

		#endregion

		#region protected

		protected void OnBeginReboot(EventArgs e)
		{
			if(BeginConnected!=null)
			{
				BeginConnected(this,e);
			}
		}

		protected void OnEndReboot(EventArgs e)
		{
			if(BeginConnected!=null)
			{
				BeginConnected(this,e);
			}
		}
				
		#endregion

		#region Public method

		public bool IsAuth()
		{
			throw new NotSupportedException();
		}

		#endregion
				
		#region Private method

		public void WillReboot(Object sender, EventArgs e)
		{
			OnBeginReboot(e);
		}

		public void RebootFinished(Object sender, EventArgs e)
		{
			OnBeginReboot(e);
		}
		#endregion

		/// <summary>
		/// Backup has to write into the archive, so only that mode asks for read-write access;
		/// restore and any other mode open it read-only.
		/// </summary>
		private void InitArchive(string path)
		{
			this.archive = new ArchiveInfo(path,this.mode==BackupRestoreMode.Backup ? FileAccess.ReadWrite : FileAccess.Read,this.password,0);
		}
		#region IDisposable Members

		/// <summary>
		/// The finalizer path releases nothing: the channel and archive are touched only when
		/// disposing is true, that is, through Dispose().
		/// </summary>
		~BackupDevice()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.asyncChannel.Cancel();
				this.archive.Dispose();
			}
		}

		#endregion

		#region IMobileDevice Members

		/// <summary>
		/// Reports Ready only when the archive file exists, whatever the mode; otherwise it reports
		/// that there is no file.
		/// </summary>
		public DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
            if (!archive.Exists)
            {
                return DeviceConnectPrepareStatus.RestoreDirNoFile ;
            }
            else
            {
                return DeviceConnectPrepareStatus.Ready;
            }
		}

		/// <summary>
		/// Returns true at once when already connected and false while another attempt is in
		/// progress, without raising any events. Otherwise the mode decides. Restore waits
		/// synchronously for DeviceInfo to load and connects only if that succeeds. Backup connects
		/// only when the archive does not exist yet, so an existing file leaves the device
		/// disconnected and returns false. Any exception resets the status to Disconnected and is
		/// written to the trace.
		/// </summary>
		public bool Connect()
		{
			switch(this.status)
			{
				case DeviceConnectionStatus.Connected:
					return true;
				case DeviceConnectionStatus.Connecting:
					return false;
			}

			// Set before any event is raised, so a Connect call made from a handler returns false
			// instead of starting a second attempt.
			this.status = DeviceConnectionStatus.Connecting;

			CancelEventArgs argment = new CancelEventArgs();
			this.OnBeginConnected(argment);

			try
			{
				switch(this.mode)
				{
					case BackupRestoreMode.Restore:
						OnConnectStepChanged(new ConnectionStepChangedEventArgs(ConnectionStep.LoadingDeviceInfo));
						// Null callback and state: the result is taken from WaitDone below rather
						// than through a callback.
						IAsyncTask task = this.DeviceInfo.Load(null,null);
						this.curTask = task;
						bool res = task.WaitDone();
						if(res)
						{
							// Cleared here only on success; CancelConnect also clears it.
							this.curTask = null;
							OnConnectStepChanged(new ConnectionStepChangedEventArgs(ConnectionStep.Ready));
							this.status = DeviceConnectionStatus.Connected;
							this.OnConnected(EventArgs.Empty);
						}
						else
						{
							this.status = DeviceConnectionStatus.Disconnected;
						}

						return res;

					case BackupRestoreMode.Backup:
                        if (!archive.Exists)
                        {
                            this.status = DeviceConnectionStatus.Connected;
                            this.OnConnected(EventArgs.Empty);
                            return true;
                        }
						else
						{
							this.status = DeviceConnectionStatus.Disconnected;
						}
						break;
				}
			}
			catch(Exception ee)
			{
				this.status = DeviceConnectionStatus.Disconnected;

				Trace.WriteLine("Connect Backup Error: " + ee.ToString());
			}
			finally
			{
				// Runs on every path past the status check, including the returns inside the try
				// and after an exception, so EndConnected follows each BeginConnected.
				this.OnEndConnected(argment);
			}

			return false;
		}

		/// <summary>
		/// Adapter matching the AsyncTask work signature, so that BeginConnect can run Connect as a
		/// task.
		/// </summary>
		private bool ConnectWork(AsyncTask task,object userState)
		{
			return this.Connect();
		}

		/// <summary>
		/// Starts Connect on an AsyncTask and returns the task at once; the caller later waits on
		/// it or cancels it through EndConnect.
		/// </summary>
		public IAsyncTask BeginConnect(AsyncCallback callback,object userState)
		{
			AsyncTask res = new AsyncTask(this.ConnectWork,null,callback,userState);
			bool ok = res.Start();
			return	res;
		}

		public void EndConnect(IAsyncTask task,bool isCancel)
		{
			if(isCancel)
			{
				task.Cancel();
			}
			else
			{
				bool ok = task.WaitDone();
			}
		}

		/// <summary>
		/// Cancels only the device-info load that Connect waits on in restore mode; backup mode
		/// never sets curTask, so there it does nothing.
		/// </summary>
		public void CancelConnect()
		{
			IAsyncTask task = this.curTask;
			if(task!= null)
			{
				task.Cancel();
			}
			this.curTask = null;
		}

		public bool DisConnect()
		{
			this.status = DeviceConnectionStatus.Disconnected;
			// Flushes pending archive writes before raising DisConnected, so listeners see a
			// complete file; false when they could not be saved.
			bool saved = this.archive.Flush();
			this.OnDisConnected(EventArgs.Empty);
			return saved;
		}

		private void OnConnected(EventArgs e)
		{
			if(this.Connected != null)
			{
				this.Connected(this,e);
			}
		}

		private void OnBeginConnected(EventArgs e)
		{
			if(this.BeginConnected!=null)
			{
				this.BeginConnected(this,e);
			}
		}

		private void OnEndConnected(EventArgs e)
		{
			if(this.EndConnected != null)
			{
				this.EndConnected(this,e);
			}
		}

		private void OnDisConnected(EventArgs e)
		{
			if(this.DisConnected != null)
			{
				this.DisConnected(this,e);
			}
		}

		private void OnConnectStepChanged(ConnectionStepChangedEventArgs e)
		{
			if(this.ConnectStepChanged != null)
			{
				this.ConnectStepChanged(this,e);
			}
		}

		public event EventHandler BeginConnected;

		public event EventHandler EndConnected;

		public event ConnectionStepChangedEventHandler ConnectStepChanged;

		public event EventHandler Connected;
		
		public event EventHandler DisConnected;

		/// <summary>
		/// The expected state is ignored; the task is built from whether the archive exists.
		/// </summary>
		public IAsyncTask WaitReady(WaitReadyState expectState,SyncCompletedHandler callback,object state)
		{
			return new DummyAsyncTask(this.archive.Exists,callback,state);
		}

		public event EventHandler EnteredRestoreMode
		{
			add{}
			remove{}
		}

		public event EventHandler LeavedRestoreMode
		{
			add{}
			remove{}
		}

		public bool Eject()
		{
			return false;
		}

		public bool EnterRestoreMode()
		{
			this.isRestoreMode = true;
			return true;
		}

		/// <summary>
		/// Flushes the archive on every call, even when restore mode was never entered, and returns
		/// true only when it had been.
		/// </summary>
		public bool LeaveRestoreMode()
		{
			this.archive.Flush();

			if(this.isRestoreMode)
			{
				this.isRestoreMode = false;
				return true;
			}
			return false;
		}

		public bool Shutdown()
		{
			return false;
		}

		public bool Reboot()
		{
			return false;
		}

		public event DeviceShutdowningEventHandler Shutdowning
		{
			add{}
			remove{}
		}

		public Bitmap GetScreenshot()
		{
			return null;
		}

		public bool IsOnline
		{
			get
			{
				return this.status == DeviceConnectionStatus.Connected;
			}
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

		public bool IsStorageExists
		{
			get
			{
				return true;
			}
		}

		public bool IsRestoreMode
		{
			get
			{
				return this.isRestoreMode;
			}
		}

		public DeviceConnectionStatus Status
		{
			get
			{
				return this.status;
			}
		}

		public DeviceConnectionMode ConnectionMode
		{
			get
			{
				switch(this.mode)
				{
					case BackupRestoreMode.Backup:
						return DeviceConnectionMode.BackupToPC;
					case BackupRestoreMode.Restore:
						return DeviceConnectionMode.RestoreOnPC;
					default:
						return DeviceConnectionMode.Normal;
				}
			}
		}

		/// <summary>
		/// Reading gives the archive's full path. Setting it replaces the archive: this is refused
		/// while the current archive is updating, otherwise the old one is disposed and a new one
		/// is opened at the value with the current mode and password.
		/// </summary>
		public string Address
		{
			get
			{
				return this.archive.FullName;
			}
			set
			{
				if(this.Archive.IsUpdating)
				{
					throw new InvalidOperationException("Backup archive is updating");
				}

				this.Archive.Dispose();
				this.InitArchive(value);

				// Storage infos that had already finished loading are loaded again so that they
				// describe the new archive.
				if(this.storageSpaceInfos!=null && this.storageSpaceInfos.SyncState == SyncState.Completed)
				{
					this.storageSpaceInfos.SyncLoad();
				}
			}
		}

		public int Port
		{
			get
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Created on first access and cached after that; Connect uses it in restore mode. The
		/// manager properties below follow the same lazy pattern.
		/// </summary>
		public DeviceInfo DeviceInfo
		{
			get
			{
				if(this.deviceInfo == null)
				{
					this.deviceInfo = new DeviceInfo(this);
				}
				return this.deviceInfo;
			}
		}

		IDeviceInfo IMobileDevice.DeviceInfo
		{
			get
			{
				return this.DeviceInfo;
			}
		}

		public IDaemonManager DaemonManager
		{
			get
			{
				return null;
			}
		}

		public DeviceCapacitabilities Capacitabilities
		{
			get
			{
				return DeviceCapacitabilities.Statistics |
                    DeviceCapacitabilities.StorageInfos |
                    DeviceCapacitabilities.ContactManager |
					DeviceCapacitabilities.SmsManager |
					DeviceCapacitabilities.PhotoManager |
					DeviceCapacitabilities.Music |
					DeviceCapacitabilities.Video |
					DeviceCapacitabilities.AppManager |
					DeviceCapacitabilities.CallManager | 
					DeviceCapacitabilities.CalendarManager;
			}
		}

		public IDeviceSettings Settings
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public IDataStatistics Statistics
		{
			get
			{
				if(this.statistics == null)
				{
					this.statistics = new Statistics(this);
				}
				return this.statistics;
			}
		}

		public IStorageSpaceInfos StorageInfos
		{
			get
			{
				if(this.storageSpaceInfos == null)
				{
					this.storageSpaceInfos = new StorageSpaceInfos(this);
				}
				return this.storageSpaceInfos;
			}
		}

		internal FileManager FileManager
		{
			get
			{
				if(this.fileManager == null)
				{
					this.fileManager = new FileManager(this);
				}
				return this.fileManager;
			}
		}

		IFileManager IMobileDevice.FileManager
		{
			get
			{
				return this.FileManager;
			}
		}

		public IWipeManager WipeManager
		{
			get
			{
				return null;
			}
		}

		public IScanManager ScanManager
		{
			get
			{
				return null;
			}
		}

		public IContactManager ContactManager
		{
			get
			{
				if(this.contactManager == null)
				{
					this.contactManager = new ContactManager(this);
				}
				return this.contactManager;
			}
		}

		public ISmsManager SmsManager
		{
			get
			{
				if(this.smsManager == null)
				{
					this.smsManager = new SMSManager(this);
				}
				return this.smsManager;
			}
		}

		public IPhotoManager PhotoManager
		{
			get
			{
				if(this.photoManager == null)
				{
					this.photoManager = new PhotoManager(this);
				}
				return this.photoManager;
			}
		}

		public IMusicManager MusicManager
		{
			get
			{
				if(this.musicManager == null)
				{
					this.musicManager = new MusicManager(this);
				}
				return musicManager;
			}
		}

		public IVideoManager VideoManager
		{
			get
			{
				if(this.videoManager == null)
				{
					this.videoManager = new VideoManager(this);
				}
				return this.videoManager;
			}
		}

		public IAppManager AppManager
		{
			get
			{
				if(this.appManager == null)
				{
					this.appManager = new AppManager(this);
				}
				return this.appManager;
			}
		}

		public IMediaLibManager MediaManager
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public ICallManager CallManager
		{
			get
			{
				if(this.callLogManager == null)
				{
					this.callLogManager = new CalllogManager(this);
				}
				return this.callLogManager;
			}
		}

		public ICalendarManager CalendarManager
		{
			get
			{
				if(this.calendarManager == null)
				{
					this.calendarManager = new CalendarManager(this);
				}
				return this.calendarManager;
			}
		}

		public IFtpManager FtpManager
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		#endregion

		/// <summary>
		/// Internal accessor for the current archive; setting Address replaces the instance it
		/// returns.
		/// </summary>
		internal ArchiveInfo Archive
		{
			get
			{
				return this.archive;
			}
		}

		internal AsyncChannel AsyncChannel
		{
			get
			{
				return this.asyncChannel;
			}
		}

		public bool Jailbreaked
		{
			get
			{
				return false;
			}
		}
	}
}
