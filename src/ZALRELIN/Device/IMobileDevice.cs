/*
 * Declares the handle for one device: connection state, address and port, device info, daemon,
 * settings, statistics, storage, and each feature manager from files to scanning. Connecting
 * starts with ConnectPrepareCheck, goes through Connect or through BeginConnect and EndConnect
 * with CancelConnect, and ends with DisConnect, with events declared for each stage. Restore mode,
 * eject, shutdown, reboot and screenshot are direct calls, and the type is IDisposable.
 */
using System;
using System.Drawing;

namespace ZALRELIN.Device
{
	public interface IMobileDevice: IDisposable
	{
		bool IsOnline { get; }

		bool IsStorageExists { get; }

		bool IsRestoreMode { get; }

		bool IsBlockingEvents { get; set;}

		DeviceConnectionStatus Status { get; }

		DeviceConnectionMode ConnectionMode { get;}

		string Address { get; set;}

		int Port { get;}

		IDeviceInfo DeviceInfo { get;}

		IDaemonManager DaemonManager { get; }
		
		DeviceCapacitabilities Capacitabilities { get;}

		IDeviceSettings Settings { get; }

		IDataStatistics Statistics { get; }

		IStorageSpaceInfos StorageInfos { get; }
		
		DeviceConnectPrepareStatus ConnectPrepareCheck();
		
		bool Connect();

		/// <summary>
		/// BeginConnect takes an AsyncCallback and a state object and returns an IAsyncTask;
		/// EndConnect takes that task back together with an isCancel flag.
		/// </summary>
		IAsyncTask BeginConnect(AsyncCallback callback, object state);
		void EndConnect(IAsyncTask task, bool isCancel);

		void CancelConnect();
		
		bool DisConnect();

		IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object userState);

		bool Eject();

		bool EnterRestoreMode();

		bool LeaveRestoreMode();

		bool Shutdown();

		bool Reboot();

		Bitmap GetScreenshot();

		/// <summary>
		/// WillReboot and RebootFinished have the EventHandler signature, so they can be attached
		/// directly to EventHandler events.
		/// </summary>
		void WillReboot(object sender, EventArgs e);
		void RebootFinished(object sender, EventArgs e);
		
		IFileManager FileManager { get; }

		IContactManager ContactManager { get; }

		ISmsManager SmsManager { get; }

		IPhotoManager PhotoManager { get; }

		IMusicManager MusicManager { get; }

		IVideoManager VideoManager { get; }

		IAppManager AppManager { get; }
		
		IMediaLibManager MediaManager {get;}
		
		ICallManager CallManager { get; }
		
		ICalendarManager CalendarManager { get; }
		
		IWipeManager WipeManager { get; }

		IScanManager ScanManager { get; }

		bool IsAuth();

		event EventHandler BeginConnected;
		event EventHandler EndConnected;
		event ConnectionStepChangedEventHandler ConnectStepChanged;
		event EventHandler Connected;
		event EventHandler DisConnected;

		event EventHandler EnteredRestoreMode;
		event EventHandler LeavedRestoreMode;

		event DeviceShutdowningEventHandler Shutdowning;

		event EventHandler BeginReboot;
		event EventHandler EndReboot;
	}
}
