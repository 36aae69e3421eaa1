/*
 * Gives the IMobileDevice contract fixed answers for an iPhone known only by its DeviceBaseInfo:
 * status reads Offline over USB, the read-only flags are false, every manager and info property is
 * null and Capacitabilities is None. Connect, eject, restore-mode, shutdown and reboot calls
 * return false or null and change nothing, while DisConnect returns true. Only BaseInfo, Address
 * and IsBlockingEvents hold state, and no operation here reads them.
 */
using System;
using System.Drawing;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// A connection to an iPhone made from what is known of it (its DeviceBaseInfo), as the erase
    /// opens one for the phone it wipes. The iOS device layer that would talk to the iPhone is not
    /// in the project: the connection never comes up, is offline and has nothing to manage.
    /// </summary>
    public class DeviceConnection : IMobileDevice
    {
        /// <summary>
        /// The base info is stored as given, with no null check; nothing else in the class consults
        /// it.
        /// </summary>
        public DeviceConnection(DeviceBaseInfo baseInfo)
        {
            BaseInfo = baseInfo;
        }

        public DeviceBaseInfo BaseInfo { get; private set; }

        public bool IsOnline { get { return false; } }
        public bool IsStorageExists { get { return false; } }
        public bool IsRestoreMode { get { return false; } }
        /// <summary>
        /// Only stored: setting it changes no other member, since this class raises no events to
        /// block.
        /// </summary>
        public bool IsBlockingEvents { get; set; }
        public DeviceConnectionStatus Status { get { return DeviceConnectionStatus.Offline; } }
        public DeviceConnectionMode ConnectionMode { get { return DeviceConnectionMode.USB; } }
        /// <summary>
        /// A plain stored value; Port stays 0 whatever Address holds.
        /// </summary>
        public string Address { get; set; }
        public int Port { get { return 0; } }
        /// <summary>
        /// Callers must check DeviceInfo and every manager below for null before use, since each
        /// getter returns null.
        /// </summary>
        public IDeviceInfo DeviceInfo { get { return null; } }
        public IDaemonManager DaemonManager { get { return null; } }
        public DeviceCapacitabilities Capacitabilities { get { return DeviceCapacitabilities.None; } }
        public IDeviceSettings Settings { get { return null; } }
        public IDataStatistics Statistics { get { return null; } }
        public IStorageSpaceInfos StorageInfos { get { return null; } }
        public IFileManager FileManager { get { return null; } }
        public IContactManager ContactManager { get { return null; } }
        public ISmsManager SmsManager { get { return null; } }
        public IPhotoManager PhotoManager { get { return null; } }
        public IMusicManager MusicManager { get { return null; } }
        public IVideoManager VideoManager { get { return null; } }
        public IAppManager AppManager { get { return null; } }
        public IMediaLibManager MediaManager { get { return null; } }
        public ICallManager CallManager { get { return null; } }
        public ICalendarManager CalendarManager { get { return null; } }
        public IWipeManager WipeManager { get { return null; } }
        public IScanManager ScanManager { get { return null; } }

        /// <summary>
        /// Reports None, so a prepare check finds nothing to do before a connect.
        /// </summary>
        public DeviceConnectPrepareStatus ConnectPrepareCheck() { return DeviceConnectPrepareStatus.None; }
        /// <summary>
        /// Connect fails at once; BeginConnect returns no task, so async callers have nothing to
        /// wait on and their callback is never invoked.
        /// </summary>
        public bool Connect() { return false; }
        public IAsyncTask BeginConnect(AsyncCallback callback, object state) { return null; }
        public void EndConnect(IAsyncTask task, bool isCancel) { }
        public void CancelConnect() { }
        /// <summary>
        /// The one operation that reports success, as there is no link to tear down.
        /// </summary>
        public bool DisConnect() { return true; }
        /// <summary>
        /// Returns null and never calls the callback, so code waiting for a ready state gets no
        /// task.
        /// </summary>
        public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object userState) { return null; }
        public bool Eject() { return false; }
        public bool EnterRestoreMode() { return false; }
        public bool LeaveRestoreMode() { return false; }
        public bool Shutdown() { return false; }
        public bool Reboot() { return false; }
        public Bitmap GetScreenshot() { return null; }
        public void WillReboot(object sender, EventArgs e) { }
        public void RebootFinished(object sender, EventArgs e) { }
        public bool IsAuth() { return false; }
        /// <summary>
        /// Nothing is held, so disposing does nothing and the object stays usable.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Each add and remove accessor discards the handler, so subscribing registers nothing and
        /// these events are never raised.
        /// </summary>
        public event EventHandler BeginConnected { add { } remove { } }
        public event EventHandler EndConnected { add { } remove { } }
        public event ConnectionStepChangedEventHandler ConnectStepChanged { add { } remove { } }
        public event EventHandler Connected { add { } remove { } }
        public event EventHandler DisConnected { add { } remove { } }
        public event EventHandler EnteredRestoreMode { add { } remove { } }
        public event EventHandler LeavedRestoreMode { add { } remove { } }
        public event DeviceShutdowningEventHandler Shutdowning { add { } remove { } }
        public event EventHandler BeginReboot { add { } remove { } }
        public event EventHandler EndReboot { add { } remove { } }
    }
}
