/*
 * Presents an iCloud backup folder as a mobile device, so the rest of the program can read a
 * backup through the same interface as a live phone. The constructor copies the identity fields
 * and a cleaned backup time into an iCloudBackupInfo, which is linked back to this device.
 * Connecting checks that the folder exists, then loads DeviceInfo and sets the status that
 * IsOnline reports. Either Connect runs directly, or BeginConnect runs it in an AsyncTask that
 * CancelConnect can stop. Data managers are built on first access, handed this device, and cached;
 * operations a backup cannot perform return fixed values or null, or throw.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.PropertyList;
using ZALRELIN.Common;
using OperatingSystemVersion = System.Version;

namespace ZALRELIN.Device.iCloudBackup
{
	public class iCloudBackupDevice : IMobileDevice, IDisposable
	{
		private DeviceInfo deviceInfo = null;
		private PhotoManager photoManager = null;
		private VideoManager videoManager = null;
		private CallLogManager callLogManager = null;
		private CalendarManager calendarManager = null;
		private ContactManager contactManager = null;
		private SMSManager smsManager = null;
		private FileManager fileManager = null;
		private IAsyncTask curTask = null;
		private StorageSpaceInfos storageSpaceInfos = null;

		//device bat infos
		private iCloudBackupInfo backupInfo = null;

		public iCloudBackupDevice(
            string backupPath,
            string uuid, 
            OperatingSystemVersion version,
            string ime, 
            string displayName, 
            string serialNumber, 
            string backupTime,
            string model
            )
		{
			// The backup path goes to the info constructor; the other identity values are copied
			// as given, with no checks.
			backupInfo = new iCloudBackupInfo( backupPath );
			backupInfo.UUID = uuid;
			backupInfo.Version = version;
			backupInfo.IMEI = ime;
			backupInfo.DisplayName = displayName;
			backupInfo.SerialNumber = serialNumber;
			backupInfo.Model = model;
			// An empty or null backup time becomes the current local time, formatted with the
			// current culture.
			if (string.IsNullOrEmpty(backupTime ) )
			{
				backupTime = System.DateTime.Now.ToString();
			}
			
			// The time is used in paths, so invalid path characters become '_', and ':' and '/'
			// are replaced explicitly as well; for example, 12:30 becomes 12_30.
			backupTime = PathUtils.ReplacePathInvalidChars( backupTime , '_');
			backupTime = backupTime.Replace( ':', '_' );
			backupTime = backupTime.Replace( '/', '_' );
			backupInfo.BackupTime = backupTime;
			// This back-reference lets the info object and anything holding it reach the device.
			backupInfo.BackupDevice = this;
		}

		#region -- Reboot methods --

		public event EventHandler BeginReboot;

		public event EventHandler EndReboot;

		protected void OnBeginReboot( EventArgs e )
		{
			if ( BeginReboot != null )
			{
				BeginReboot( this, e );
			}
		}

		protected void OnEndReboot( EventArgs e )
		{
			if ( EndReboot != null )
			{
				EndReboot( this, e );
			}
		}

		/// <summary>
		/// Forwards a reboot notification from another source as BeginReboot, with this device as
		/// the sender instead of the original one.
		/// </summary>
		public void WillReboot( object sender, EventArgs e )
		{
			OnBeginReboot( e );
		}

		public void RebootFinished( object sender, EventArgs e )
		{
			OnEndReboot( e );
		}

		#endregion -- Reboot methods --

		public bool IsAuth()
		{
			throw new NotImplementedException();
		}

		public iCloudBackupInfo BackupDiretoryInfo
		{
			get
			{
				return backupInfo;
			}
		}

		public OperatingSystemVersion Version
		{
			get
			{
				return this.backupInfo.Version;
			}
		}

		#region IDisposable 成员

		/// <summary>
		/// 回收当前占有的非托管资源和托管资源
		/// </summary>
		~iCloudBackupDevice()
		{
			Dispose( false );
		}

		/// <summary>
		/// 调用此方法回收当前占有的非托管资源和托管资源
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// 释放托管和非托管资源
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose( bool disposing )
		{
		}

		#endregion IDisposable 成员
		#region - Connection methods -
		public DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			// Only an existing directory counts as ready, reported with both AlreadyReady and
			// HasPassword set. An empty path or a missing folder gives NoDevice.
			if (!string.IsNullOrEmpty(this.BackupDiretoryInfo.FilePath ))
			{
				if ( Directory.Exists(this.BackupDiretoryInfo.FilePath ) )
				{
					return ( DeviceConnectPrepareStatus.AlreadyReady | DeviceConnectPrepareStatus.HasPassword);
				}
			}
			return DeviceConnectPrepareStatus.NoDevice;
		}

		private DeviceConnectionStatus status = DeviceConnectionStatus.NotConnected;

		public bool Connect()
		{
			// The cast needs DeviceInfo to implement IMobileReadSync, or it throws
			// InvalidCastException. Load gets no callback or state, and WaitDone blocks until it
			// finishes.
			IAsyncTask task = ((IMobileReadSync)DeviceInfo).Load( null, null );
			var result = task.WaitDone();
			if (result )
			{
				// The status changes only on success, but Connected is raised below whether the
				// load succeeded or not.
				status = DeviceConnectionStatus.Connected;
			}
			task = null;
			OnConnected(EventArgs.Empty );
			return result;
		}

		private void OnConnected( EventArgs e )
		{
			if ( Connected != null)
				Connected( this, e );
		}

		public IAsyncTask BeginConnect( AsyncCallback callback, object state )
		{
			// ConnectWork runs Connect on the task with a null user state. Keeping the task in
			// curTask lets CancelConnect reach it. The value from Start is not checked.
			var task = new AsyncTask(new AsyncTaskWorkCallback(ConnectWork), null, callback, state);
			curTask = task;
			var started = task.Start();
			return task;
		}

		private bool ConnectWork(AsyncTask task, object userState)
		{
			return Connect();
		}

		public void EndConnect( IAsyncTask task, bool isCancel)
		{
			// Either cancels the task or blocks until it finishes. The connect result is not
			// returned to the caller.
			if ( isCancel )
				task.Cancel();
			else
				task.WaitDone();
		}

		public void CancelConnect()
		{
			if ( curTask != null)
				curTask.Cancel();
			// Clearing curTask makes a second CancelConnect do nothing until BeginConnect runs
			// again.
			curTask = null;
		}

		public bool DisConnect()
		{
			// Only the status is reset; cached managers and device info stay in place for a later
			// Connect.
			status = DeviceConnectionStatus.NotConnected;
			OnDisConnected( EventArgs.Empty );
			return true;
		}

		private void OnDisConnected( EventArgs e )
		{
			if ( DisConnected != null)
				DisConnected( this, e );
		}

		public IAsyncTask WaitReady( WaitReadyState expectState, SyncCompletedHandler callback, object state )
		{
			// The expected state, callback and state are ignored; the caller gets a placeholder
			// task.
			var task = new DummyAsyncTask( null, null );
			return task;
		}

		public bool Eject()
		{
			return false;
		}

		public bool EnterRestoreMode()
		{
			return true;
		}

		public bool LeaveRestoreMode()
		{
			return true;
		}

		public bool Shutdown()
		{
			return false;
		}

		public bool Reboot()
		{
			return false;
		}
#endregion Connection methods

		public Bitmap GetScreenshot()
		{
			return null;
		}

		#region IMobileDevice 成员

		public bool IsOnline
		{
			// True only between a successful Connect and the next DisConnect.
			get { return this.status == DeviceConnectionStatus.Connected; }
		}

		public bool IsBlockingEvents
		{
			get { return false; }
			set { }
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
			get { return true; }
		}
		public DeviceConnectionStatus Status
		{
			get { return status; }
		}

		public DeviceConnectionMode ConnectionMode
		{
			get
			{
				return DeviceConnectionMode.WifiitunesSynced;
			}
		}

		public string Address
		{
			get
			{
				return this.BackupDiretoryInfo.FilePath;
			}
			set { }
		}

		public int Port
		{
			get { return 0; }
		}

		public IDeviceInfo DeviceInfo
		{
			get
			{
				if ( deviceInfo == null )
				{
					// Created on first access with this device and true, then reused. Unlike the
					// managers further down, it is built without a lock.
					this.deviceInfo = new DeviceInfo( this, true );
				}
				return deviceInfo;
			}
		}

		public IDaemonManager DaemonManager
		{
			get { return null; }
		}

		public DeviceCapacitabilities Capacitabilities
		{
			get
			{
				// The seven flags name the storage info and the six data managers that this class
				// builds; the managers that return null or throw are not listed.
				return 
							DeviceCapacitabilities.StorageInfos
							| DeviceCapacitabilities.PhotoManager
							| DeviceCapacitabilities.ContactManager
							| DeviceCapacitabilities.SmsManager
							| DeviceCapacitabilities.VideoManager
							| DeviceCapacitabilities.CallLogManager
							| DeviceCapacitabilities.CalendarManager
							;
			}
		}

		public IDeviceSettings Settings
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public IDataStatistics Statistics
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public IStorageSpaceInfos StorageInfos
		{
			get
			{
				if ( storageSpaceInfos == null )
				{
					storageSpaceInfos = new StorageSpaceInfos( this );
				}
				return storageSpaceInfos;
			}
		}

		public IFileManager FileManager
		{
			get
			{
				if ( fileManager == null )
				{
					fileManager = new FileManager( this );
				}
				return fileManager;
			}
		}

		public IContactManager ContactManager
		{
			get
			{
				if ( contactManager == null )
				{
					// Double-checked creation: the second null test inside the lock keeps two
					// threads that both saw null from building two managers. The photo, video, SMS
					// and call log managers follow the same pattern.
					lock ( "创建ICloud联系人管理器" )
					{
						if ( contactManager == null )
						{
							contactManager = new ContactManager( this );
						}
					}
				}
				return contactManager;
			}
		}

		public ISmsManager SmsManager
		{
			get
			{
				if ( smsManager == null )
				{
					lock ( "创建ICloud短信管理器" )
					{
						if ( smsManager == null )
						{
							smsManager = new SMSManager( this );
						}
					}
				}
				return smsManager;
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

		public IPhotoManager PhotoManager
		{
			get
			{
				if ( photoManager == null )
				{
					lock ( "创建ICloud图片管理器" )
					{
						if ( photoManager == null )
						{
							photoManager = new PhotoManager( this );
						}
					}
				}
				return photoManager;
			}
		}

		public IMusicManager MusicManager
		{
			get
			{
				return null;
			}
		}

		public IVideoManager VideoManager
		{
			get
			{
				if ( videoManager == null )
				{
					lock ( "创建ICloud视频管理器" )
					{
						if ( videoManager == null )
						{
							videoManager = new VideoManager(this );
						}
					}
				}
				return videoManager;
			}
		}

		public IAppManager AppManager
		{
			get
			{
				return null;
			}
		}

		public IMediaLibManager MediaManager
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public ICallManager CallManager
		{
			get
			{
				if ( callLogManager == null)
				{
					lock ( "创建ICloud来电记录管理器" )
					{
						if ( callLogManager == null )
						{
							callLogManager = new CallLogManager( this );
						}
					}
				}

				return callLogManager;
			}
		}

		public ICalendarManager CalendarManager
		{
			get
			{
				if ( calendarManager == null)
				{
					calendarManager = new CalendarManager( this );
				}
				return calendarManager;
			}
		}

		public IFtpManager FtpManager
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public event EventHandler BeginConnected
		{
			// The add and remove bodies are empty, so handlers attached to these events are
			// dropped and never called.
			add { }
			remove { }
		}
		public event EventHandler EndConnected
		{
			add { }
			remove { }
		}
		public event ConnectionStepChangedEventHandler ConnectStepChanged
		{
			add { }
			remove { }
		}
		/// <summary>
		/// Raised by Connect after every attempt, whether or not it succeeded. DisConnected is
		/// raised by DisConnect.
		/// </summary>
		public event EventHandler Connected;

		public event EventHandler DisConnected;
		public event EventHandler EnteredRestoreMode
		{
			add { }
			remove { }
		}
		public event EventHandler LeavedRestoreMode
		{
			add { }
			remove { }
		}
		public event DeviceShutdowningEventHandler Shutdowning
		{
			add { }
			remove { }
		}
		#endregion
	}
}
