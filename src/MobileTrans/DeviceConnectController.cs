/*
 * Drives one device slot of a phone-transfer window, either source or destination. It watches an
 * IMobileDevice, takes it through connecting, and mirrors its state, name, icon and connect
 * progress onto the Transface UI. Assigning Device swaps the event subscriptions and runs
 * UpdateUI, which queues TryConnectDevice on the main thread; TryConnectDevice checks the device
 * node and prepare flags, then either calls ConnectDevice or posts an error. When a connect fails,
 * _device_EndConnected sends the failed status to helpers that start a WaitReady task and show a
 * blocking tip; when that task completes, device_statusSyncEvent closes the tip and retries. The
 * fields _runTask, _tipAlert and _attachWindow are shared by these paths, so one path can cancel
 * or dismiss what another opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.DeviceManagement;
using MobileTrans.UI;
using AssemblyLoader;

namespace MobileTrans
{
    public class DeviceConnectController : NSObject, IConnectionPage, IConnectControl
    {
        /// <summary>
        /// Used only for the comparison in the Title setter; the name actually shown is rebuilt
        /// from the device's display name in UpdateDeviceTitle.
        /// </summary>
        private string _title;
        private IMobileDevice _device;
        private IAsyncTask _connectTask;
        /// <summary>
        /// Last page passed to ChangeCurrentPage; RefreshUI reapplies it so the same state is
        /// pushed to the UI again.
        /// </summary>
        private ConnectionPageType _curPage;
        /// <summary>
        /// Last icon requested for display. It holds a local file path (cache file or bundled
        /// placeholder) or, while a download runs, the remote LargeIcon string, so UpdateDeviceIcon
        /// does not start the same download twice. RefreshUI empties it to force a redraw.
        /// </summary>
        private string _curMobileIconPath;
        private string _iPhoneMobileIconPath;
        private string _AndroidMobileIconPath;
        /// <summary>
        /// IDs handed out by SwitchToAnotherDevice, oldest first; created on first use and used to
        /// rotate through the connected devices.
        /// </summary>
        private List<string> skipDeviceIDList;

        public UI.Transface transUI;
        public DeviceTypes deviceType;
        /// <summary>
        /// Current WaitReady task started by a reconnect or recheck path. It is cancelled before a
        /// new one starts, cleared by device_statusSyncEvent and cancelled when the device is
        /// replaced.
        /// </summary>
        private IAsyncTask _runTask;
        /// <summary>
        /// Tip window being shown modally by a connect-failure path. It is set just before the
        /// blocking show call and cleared after it, so the Device setter and device_statusSyncEvent
        /// can close it in between.
        /// </summary>
        NSWindow _attachWindow;

        /// <summary>
        /// Alert currently running as a sheet; while non-null, other paths end it with EndSheet
        /// plus StopModal.
        /// </summary>
        NSAlert _tipAlert;
        /// <summary>
        /// Set true by device_statusSyncEvent when a WaitReady completes. The failure helpers reset
        /// it before showing their blocking tip, and _device_EndConnected reads it afterwards to
        /// decide whether the failure still stands.
        /// </summary>
        private bool _exceptionCallBack = false;
        /// <summary>
        /// True only while the Android authorization tip window is being shown modally.
        /// </summary>
        public bool ifNeedShowAgain = false;
        private UI.MobileState _mobileState;

        public DeviceConnectController()
        {
            // Defaults to the destination slot; every UI call below treats any other value as the
            // source slot.
            this.deviceType = DeviceTypes.Destination;
           
            // Bundled placeholder icons, shown until a device-specific image is available.
            _AndroidMobileIconPath = NSBundle.MainBundle.ResourcePath + "/device_icon_android.png";
            _iPhoneMobileIconPath = NSBundle.MainBundle.ResourcePath + "/device_icon_apple.png";
        }

        /// <summary>
        /// Static, so EndConnected handling is serialised across all controller instances, not only
        /// within this one.
        /// </summary>
        static object _objSyncTime = new object();

        #region Property

        public DeviceTypes DeviceType {
            get { return this.deviceType; }
            set { 
                this.deviceType = value;
            }
        }
        public string Title {
            get { return _title; }
            set { 
                // Only a changed value refreshes the displayed name; assigning the same string
                // does nothing.
                if (value != _title)
                {
                    _title = value;
                    UpdateDeviceTitle ();
                }
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ConnectionPageType CurrentPage {
            get { return _curPage; }
            // Unlike Title, this republishes the page state even when the value is unchanged.
            set {
                ChangeCurrentPage (value);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMobileDevice Device {
            get { return _device; }
            set {
                // Reference comparison: assigning the same device again keeps its subscriptions
                // and does not restart connecting.
                if (value != _device)
                {
                    if (_device != null)
                    {
                        // The old device is unhooked first, so its later events no longer reach
                        // this controller once another device is attached.
                        _device.Connected -= device_Connected;
                        _device.DisConnected -= device_DisConnected;
                        _device.BeginConnected -= _device_BeginConnected;
                        _device.EndConnected -= _device_EndConnected;
                        _device.DeviceInfo.Changed -= _device_DeviceChange;
                        // The page is reset synchronously, while the window cleanup below is only
                        // queued to the main thread and runs later.
                        ChangeCurrentPage(ConnectionPageType.Welcome);
                        BeginInvokeOnMainThread(delegate {
                            if (_tipAlert != null)
                            {
                                // Cancels the WaitReady that was waiting on the old device before
                                // its sheet is dismissed.
                                if (this._runTask != null)
                                {
                                    _runTask.Cancel();
                                    _runTask = null;
                                }

                                // EndSheet is paired with StopModal to dismiss the alert opened
                                // through RunSheetModal and end its modal session.
                                NSApplication.SharedApplication.EndSheet((NSWindow)_tipAlert.Window);
                                NSApplication.SharedApplication.StopModal();
                                _tipAlert = null;

                            }

                            if (_attachWindow != null)
                            {
                                _attachWindow.Close();
                                _attachWindow = null;
                            }

                            // Resets this slot's connect progress to zero.
                            if (deviceType == DeviceTypes.Destination)
                            {
                                transUI.ChangeMobileConnectProgress(UI.MobileIdentifier.Destination, 0.0f);
                            }
                            else
                            {
                                transUI.ChangeMobileConnectProgress(UI.MobileIdentifier.Source, 0.0f);
                            }
                        });
                    }
                    _device = value;
                    if (_device != null)
                    {
                        // Shows the platform placeholder at once; the device-specific icon is
                        // resolved later in UpdateUI.
                        UpdateIconByPlatform ();
                        _device.Connected += device_Connected;
                        _device.DisConnected += device_DisConnected;
                        _device.BeginConnected += _device_BeginConnected;
                        _device.EndConnected += _device_EndConnected;
                        _device.DeviceInfo.Changed += _device_DeviceChange;
                    }
                    // Runs UpdateUI, which starts connecting the new device, or shows the Welcome
                    // page when Device was set to null.
                    OnDeviceChanged (EventArgs.Empty);
                }
            }
        }
        public event EventHandler DeviceChanged;
        public event EventHandler DeviceLoaded;
        public event EventHandler DeviceDisConnected;
        #endregion

        #region iTunes device monitor event
        // iTunes iOS device read function call back
        void _itunesService_iTunesDBReadCompletedEvent(object sender, iTunesDBErrorEventArgs e)
        {
            // Synchronous hop: the event thread waits until ShowiTunesReadTaskCompletedResult has
            // returned on the main thread.
            InvokeOnMainThread(delegate {
                this.ShowiTunesReadTaskCompletedResult(sender, e);
            });
        }

        // Show the iTunes device connect dialog
        void ShowiTunesReadTaskCompletedResult(object sender, iTunesDBErrorEventArgs e)
        {
            // Stays 0 unless an alert is shown and returns a value; only a return of 1 launches an
            // application.
            int result = 0;
            string deviceDesp = e.DestDevice.DeviceInfo.DisplayName;
            int errorCode = e.ErrorCode;
            bool showErrorForm = e.ShowErrorForm;
            _tipAlert = null;

            // Each mask needs both of its bits set. Example: 0x00010003 passes the first test and
            // gets the first alert, even though it also matches the second. 0x00010002 fails the
            // first test because bit 0x1 is clear, so it gets the second alert. Codes that match
            // neither leave result at 0.
            if ((errorCode & 0x00010001) == 0x00010001) {
                // With ShowErrorForm false no alert is shown and result stays 0.
                if (showErrorForm)
                {
                    _tipAlert = transUI.CommonAlertWithString(TransferAlertID.TransferErrorWithiOS8_1_1, deviceDesp);
                    result = _tipAlert.RunSheetModal(transUI.ConnectWindow);
                }
            } else if ((errorCode & 0x00010002) == 0x00010002) {
                if (showErrorForm)
                {
                    _tipAlert = transUI.CommonAlertWithString(TransferAlertID.TransferErrorWithiOS8_1_1_iTunes_LackOfActivityTime, deviceDesp);
                    result = _tipAlert.RunSheetModal(transUI.ConnectWindow);
                }
            }

            // A return of 1 from the sheet opens the application named in the string.
            if (result == 1)
            {
                NSWorkspace.SharedWorkspace.LaunchApplication("App Store");
            }
            // Cleared so later paths do not try to end a sheet that has already closed.
            _tipAlert = null;
        }
        #endregion

        public void RefreshUI()
        {
            // Emptying the remembered path makes UpdateDeviceIcon's comparisons fail, so SetIcon
            // runs again even for the same icon.
            _curMobileIconPath = string.Empty;
            // Reapplies the current page to resend the state to the UI.
            ChangeCurrentPage(_curPage);
            UpdateDeviceIcon();
            UpdateDeviceTitle();
        }

        private void UpdateUI()
        {
            UpdateDeviceIcon();
            UpdateDeviceTitle();

            if (_device != null)
            {
                ChangeCurrentPage(ConnectionPageType.Connecting);
                // TryConnectDevice is queued rather than called directly. When the setter runs on
                // the main thread, DeviceChanged subscribers are notified before connecting
                // starts.
                BeginInvokeOnMainThread(delegate
                {
                    TryConnectDevice();
                });
            }

            else
            {
                ChangeCurrentPage(ConnectionPageType.Welcome);
            }
        }

        /// <summary>
        /// Records the page, maps it to a MobileState and pushes that state to this slot. The
        /// mapping is Welcome to Start, Connecting to Connecting, Info to Ready and Error to Error;
        /// any other page value falls back to Start.
        /// </summary>
        private void ChangeCurrentPage(ConnectionPageType page_flag)
        {
            _curPage = page_flag;

            UI.MobileState mobileStatus = UI.MobileState.Start;
            switch (page_flag)
            {
                case ConnectionPageType.Welcome:
                    Console.WriteLine("ConnectionPage Welcome");
                    mobileStatus = UI.MobileState.Start;
                    break;

                case ConnectionPageType.Connecting:
                    Console.WriteLine("ConnectionPage Connecting");
                    mobileStatus = UI.MobileState.Connecting;
                    break;

                case ConnectionPageType.Info:
                    Console.WriteLine("ConnectionPage Info");
                    mobileStatus = UI.MobileState.Ready;
                    break;

                case ConnectionPageType.Error:
                    Console.WriteLine("ConnectionPage Error");
                    mobileStatus = UI.MobileState.Error;
                    break;
                default:
                    break;
            }
            // The queued delegate reads _mobileState when it runs. If several calls happen before
            // the main thread gets to them, each delegate pushes the latest state rather than the
            // state of its own call.
            _mobileState = mobileStatus;
            Console.WriteLine(_mobileState);

            BeginInvokeOnMainThread(delegate
            {
                if (deviceType == DeviceTypes.Destination)
                {
                    // If transUI is not attached yet the state change is dropped; RefreshUI can
                    // resend it later.
                    if(transUI != null)
                        transUI.ChangeMobileState(UI.MobileIdentifier.Destination, _mobileState);
                }
                else
                {
                    if(transUI != null)
                        transUI.ChangeMobileState(UI.MobileIdentifier.Source, _mobileState);
                }
            });
        }

        private void UpdateDeviceTitle()
        {
            // Without a device the name shown is an empty string.
            string deviceTitle = string.Empty;
            if (_device != null)
            {
                var deviceInfo = _device.DeviceInfo;
                // The display name is substituted into a localized format string read from the
                // resource table.
                deviceTitle = String.Format(ResourceStringTable.ReadEncodedString(4648), deviceInfo.DisplayName);
                Console.WriteLine("Device disp = {0} !!!!!!!", deviceTitle);
            }

            // The title text is computed on the calling thread; only the UI call is queued to the
            // main thread.
            if (transUI != null)
            {
                BeginInvokeOnMainThread(delegate
                {
                    if (deviceType == DeviceTypes.Destination)
                    {
                        transUI.ChangeMobileName(UI.MobileIdentifier.Destination, deviceTitle);
                    }
                    else
                    {
                        transUI.ChangeMobileName(UI.MobileIdentifier.Source, deviceTitle);
                    }
                });
            }
        }

        /// <summary>
        /// Chooses the icon in this order: a cached copy of LargeIcon; otherwise a platform
        /// placeholder plus a background download; otherwise, when there is no LargeIcon or no
        /// device, the placeholder alone.
        /// </summary>
        private void UpdateDeviceIcon()
        {
            if (_device != null)
            {
                if (!String.IsNullOrEmpty(_device.DeviceInfo.LargeIcon))
                {
                    // GetCachedFileName maps the LargeIcon string to a path in the device-image
                    // cache; the file there may not exist yet.
                    var deviceInfo = _device.DeviceInfo;

                    // Check and get the cached local file first
                    var localCachedFile = ZalrelinConfig.AppConfig.WorkingDirectory.GetCachedFileName(
                                ZalrelinConfig.AppConfig.WorkingDirectory.DeviceImageCachePath, deviceInfo.LargeIcon, true);

                    if (File.Exists(localCachedFile))
                    {
                        // Use local cached file
                        if (localCachedFile.CompareTo(_curMobileIconPath) != 0)
                        {
                            // Reached only when the cached path differs from the one last shown,
                            // which avoids redundant main-thread work.
                            _curMobileIconPath = localCachedFile;
                            SetIcon(_curMobileIconPath);
                        }
                    }
                    else
                    {
                        // Comparing against the remote string prevents a second download while one
                        // is running, because _curMobileIconPath is set to that string below.
                        if (deviceInfo.LargeIcon != _curMobileIconPath)
                        {
                            if (_device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                            {
                                SetIcon(_AndroidMobileIconPath);
                            }
                            else
                            {
                                SetIcon(_iPhoneMobileIconPath);
                            }

                            // Marks this download as requested; the background worker replaces the
                            // value with the local cache path once the image has been saved.
                            _curMobileIconPath = deviceInfo.LargeIcon;
                            UseSyncThreadInvokeWithClangCrashFixed(_curMobileIconPath);
                        }
                    }
                }
                else
                {
                    UpdateIconByPlatform();
                }
            }
            else
            {
                UpdateIconByPlatform();
            }
        }

        /// <summary>
        /// Returns without touching the icon when there is no device, so a cleared slot keeps its
        /// last icon.
        /// </summary>
        private void UpdateIconByPlatform()
        {
            if (_device == null)
            {
                return;
            }

            if (_device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
            {
                _curMobileIconPath = _AndroidMobileIconPath;
            }
            else
            {
                _curMobileIconPath = _iPhoneMobileIconPath;
            }
            SetIcon(_curMobileIconPath);
        }

        //Bugfix 18108,18574 Clang Crash When Using BeginInvokeOnMainThread
        private void SetIcon(string filePath)
        {
            // Can be called from any thread; the body runs on the main thread and the caller waits
            // for it.
            Console.WriteLine (">>> SetIcon filepath = {0}",filePath);

            // Icon updates are serialised by locking on this inside the body, which runs on the
            // main thread. InvokeOnMainThread blocks until the main thread has run the body.
            InvokeOnMainThread(delegate
            {
                lock (this)
                {
                    // Any exception thrown while creating or applying the image is caught and
                    // ignored.
                    try
                    {
                        Console.WriteLine(ResourceStringTable.ReadEncodedString(20956), filePath);
                        var deviceImage = new NSImage(filePath);
                     
                        if (deviceType == DeviceTypes.Destination)
                        {
                            transUI.ChangeMobileIcon(UI.MobileIdentifier.Destination, deviceImage);
                        }
                        else
                        {
                            transUI.ChangeMobileIcon(UI.MobileIdentifier.Source, deviceImage);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                    }
                }
            });
        }

        /// <summary>
        /// Fetches the device image on a pool thread. On success it saves the data to the cache and
        /// shows it through SetIcon, which blocks this worker until the main thread has applied it.
        /// </summary>
        private void UseSyncThreadInvokeWithClangCrashFixed(string filePath)
        {
            ThreadPool.QueueUserWorkItem(delegate(object filepath 
            )
            {
                // A pool thread has no autorelease pool of its own, so one is created for the
                // Foundation objects made here.
                using (var pool = new NSAutoreleasePool())
                {
                    string strUri = filepath as string;
                    var fileURL = new NSUrl(strUri);
                    var deviceImageData = NSData.FromUrl(fileURL);
                    // If the LargeIcon URL yields nothing, a second URL is built from the drivers
                    // database host and the model with spaces removed. For example, model "Galaxy
                    // S5" becomes GalaxyS5.png under the products images path.
                    if (deviceImageData == null)
                    {
                        // _device is read once into a local, so the null check and the Model read
                        // see the same device even if Device is reassigned meanwhile.
                        var device = _device;
                        if (device != null && !string.IsNullOrEmpty(device.DeviceInfo.Model))
                        {
                            var driversDbUri = new Uri(ZalrelinConfig.AppConfig.Drivers.DriversDBUrl);
                            strUri = string.Format("http://{0}/images/products/{1}.png", driversDbUri.Host, device.DeviceInfo.Model.Replace(" ", string.Empty));
                            fileURL = new NSUrl(strUri);
                            deviceImageData = NSData.FromUrl(fileURL);
                        }
                    }

                    // Empty data is treated the same as a failed download.
                    if (deviceImageData != null && deviceImageData.Length > 0)
                    {
                        // The cache key is strUri, which is whichever URL actually produced the
                        // data.
                        NSError error = null;
                        //save to cache file
                        var localFileName = ZalrelinConfig.AppConfig.WorkingDirectory.GetCachedFileName(
                            ZalrelinConfig.AppConfig.WorkingDirectory.DeviceImageCachePath, strUri, true);
                        // Neither the Save result nor the error is consulted; the icon path
                        // switches to the cache file either way.
                        bool sret = deviceImageData.Save(localFileName, false, out error);
                        _curMobileIconPath = localFileName;
                        SetIcon(_curMobileIconPath);
                    }
                    else
                    {
                        // On failure _curMobileIconPath keeps the remote string, so
                        // UpdateDeviceIcon will not retry the download for the same LargeIcon
                        // until RefreshUI clears it.
                        Console.WriteLine(String.Format("Get cached image data for device image = {0} failed!", strUri));
                        PhoneTransferTrace.Log(String.Format("Get cached image data for device image = {0} failed!", strUri));
                    }
                }
            },
            filePath);               
        }

        /// <summary>
        /// Restarts waiting for the device in ReConnect mode; device_statusSyncEvent retries
        /// connecting once the wait completes. Does nothing when no device is set.
        /// </summary>
        public void reConnectDevice()
        {
            if (null == _device)
            {
                return;
            }
            // Only one WaitReady task is kept, so the previous one is cancelled first.
            if (this._runTask != null)
            {
                _runTask.Cancel();
                _runTask = null;
            }
            this._runTask = _device.WaitReady(WaitReadyState.ReConnect, device_statusSyncEvent, null);
        }

        /// <summary>
        /// Acts on the device status. Connected goes straight to Info and raises DeviceLoaded;
        /// Connecting is left alone; any other status shows Connecting and inspects the device node
        /// first.
        /// </summary>
        public void TryConnectDevice()
        {
            if (null == _device)
                return;
            if (_device.Status == DeviceConnectionStatus.Connected)
            {
                ChangeCurrentPage(ConnectionPageType.Info);
                OnDeviceLoaded(EventArgs.Empty);
            } 
            else if (_device.Status != DeviceConnectionStatus.Connecting)
            {
                ChangeCurrentPage(ConnectionPageType.Connecting);

                var deviceInfo = _device.DeviceInfo;
                var deviceNode = deviceInfo.DeviceNode;
                var deviceUsbNode = deviceNode;
                var deviceStatus = DeviceNodeStatus.NotConnected;

                //检查关键节点
                switch (_device.ConnectionMode)
                {
                    // Only a USB connection reads the expected interface status. Every other mode
                    // is treated as NotConnected, which leads to the prepare check below.
                    case DeviceConnectionMode.USB:
                        deviceStatus = deviceInfo.ExpectInterfaceStatus;
                        break;

                    default:
                        deviceStatus = DeviceNodeStatus.NotConnected;
                        break;
                }
                // deviceUsbNode refers to the same node as deviceNode and is only logged here.
                if (deviceUsbNode != null)
                {
                    var m_log = "deviceUsbNode = " + deviceUsbNode.Status.ToString();
                    PhoneTransferTrace.Log(m_log);
                }
                string localizedDeviceStatus = "localizedDeviceStatus : ";

                PhoneTransferTrace.Log(localizedDeviceStatus + deviceStatus.ToString());
                switch (deviceStatus)
                {
                    case DeviceNodeStatus.Unknown:
                    case DeviceNodeStatus.NotConnected:
                        {
                            // For an unknown or not-connected node, the prepare flags decide
                            // whether to connect now.
                            DeviceConnectPrepareStatus pres = _device.ConnectPrepareCheck();
                            DeviceConnectPrepareStatus status = pres;
                            // The condition is true unless OK, NeedPendingInstall and
                            // NeedInstallToolKernel are all set together. Example: a status of OK
                            // alone masks to OK, which differs from the full mask, so the branch
                            // is taken. A null node skips the test and connects directly.
                            if (deviceNode != null && (status & (DeviceConnectPrepareStatus.OK | DeviceConnectPrepareStatus.NeedPendingInstall | DeviceConnectPrepareStatus.NeedInstallToolKernel)) != (DeviceConnectPrepareStatus.OK | DeviceConnectPrepareStatus.NeedPendingInstall | DeviceConnectPrepareStatus.NeedInstallToolKernel))
                            {
                                // iOS devices fall through to ConnectDevice even when the flags
                                // are incomplete; other platforms stop here.
                                if (deviceInfo.OSPlatform != MobilePlatformID.iOS)
                                {
                                    var m_log2 = "not notReady : " + status.ToString();
                                    PhoneTransferTrace.Log(m_log2);
                                    if (deviceInfo.OSPlatform == MobilePlatformID.Android || deviceInfo.OSPlatform == MobilePlatformID.Unknown)
                                    {
                                        // The USB-debug tip is considered only when file-transfer
                                        // mode is not enabled, the node reports NotConnected and
                                        // DeviceHelper reports no pending install events for the
                                        // argument 10.
                                        if ((status & DeviceConnectPrepareStatus.FileTransModeEnable) != DeviceConnectPrepareStatus.FileTransModeEnable)
                                        {
                                            var device = deviceNode.Status;
                                            if (device == DeviceNodeStatus.NotConnected)
                                            {
                                                var events = DeviceHelper.IsPendingInstallEvents(10);
                                                if (!events)
                                                {
                                                    string musicVersion = "10.x";
                                                    int major = TransUtils.MacOSXVersionMajor();
                                                    int minor = TransUtils.MacOSXVersionMinor();
                                                    int bug = TransUtils.MacOSXVersionBugFix();
                                                    string sOSVersion = string.Format(musicVersion, major, minor, bug);
                                                    var key = "MacSys_NoITunes";
                                                    var value = _device.DeviceInfo.Model + "__" + sOSVersion;
                                                    Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect(key, value);

                                                    // The tip is shown only when the connect window has
                                                    // no sheet attached, so tips never stack.
                                                    // _attachWindow points at the tip while
                                                    // ShowModalWindow runs, so other paths can close it.
                                                    if (transUI.ConnectWindow.AttachedSheet == null)
                                                    {
                                                        TransferUIUtil.SharedInstance().DocWindow = transUI.ConnectWindow;
                                                        _attachWindow = transUI.USBDebugTipWindow;
                                                        TransferUIUtil.SharedInstance().ShowModalWindow(transUI.USBDebugTipWindow);
                                                        _attachWindow = null;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // _device is checked again because the Device setter may have
                                    // cleared it during the modal wait.
                                    if (null != _device)
                                    {
                                        if (_device.Status != DeviceConnectionStatus.Connected)
                                        {
                                            DeviceDisconnectedPostBI();
                                        }
                                    }
                                    // Leaves the switch, so ConnectDevice is not called on this
                                    // path.
                                    break;
                                }
                            }
                            ConnectDevice();
                            break;
                        }

                    // These node states cannot connect and go straight to the error page through
                    // DeviceDisconnectedPostBI.
                    case DeviceNodeStatus.DeviceOffline:
                    case DeviceNodeStatus.DeviceUnauthorized:
                    case DeviceNodeStatus.NotSupported:
                    case DeviceNodeStatus.DeviceLocked:
                        DeviceDisconnectedPostBI();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Starts the asynchronous connect and forwards its progress to the UI without waiting for
        /// the result. _device must be non-null.
        /// </summary>
        void ConnectDevice()
        {
            Console.WriteLine(ResourceStringTable.ReadEncodedString(5568), _device.DeviceInfo.DisplayName);
            var task = _device.BeginConnect(null, null);
            // Kept so CancelCurTask can cancel it; _device_EndConnected clears it.
            _connectTask = task;
            if (task != null)
            {
                task.ProgressChanged += connectTask_ProgressChanged;
            }
        }

        /// <summary>
        /// ProgressPercentage is scaled to the 0–1 range for the UI; for example, 45 becomes 0.45f.
        /// </summary>
        void connectTask_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BeginInvokeOnMainThread(delegate
            {
                Console.WriteLine(ResourceStringTable.ReadEncodedString(21025), e.ProgressPercentage);
                if (transUI != null)
                {
                    if (deviceType == DeviceTypes.Destination)
                    {
                        transUI.ChangeMobileConnectProgress(UI.MobileIdentifier.Destination, e.ProgressPercentage / 100f);
                    }
                    else
                    {
                        transUI.ChangeMobileConnectProgress(UI.MobileIdentifier.Source, e.ProgressPercentage / 100f);
                    }
                }
            });
        }

        /// <summary>
        /// Handles a Pending device on any platform other than iOS. It starts a ReConnect wait,
        /// then shows the authorization tip modally. If the wait completes while the tip is open,
        /// device_statusSyncEvent closes the tip and sets _exceptionCallBack.
        /// </summary>
        private void Android_UsbDebug()
        {
            // Reset before the wait starts, so a true left over from an earlier round is not read
            // as success.
            _exceptionCallBack = false;
            if (this._runTask != null)
            {
                _runTask.Cancel();
                _runTask = null;
            }
            this._runTask = _device.WaitReady(WaitReadyState.ReConnect, device_statusSyncEvent, null);
                
            if (transUI.ConnectWindow.AttachedSheet == null) {
                TransferUIUtil.SharedInstance().DocWindow = transUI.ConnectWindow;
                _attachWindow = transUI.AndroidAuthorizeTipWindow;
                ifNeedShowAgain = true;
                TransferUIUtil.SharedInstance().ShowModalWindow(transUI.AndroidAuthorizeTipWindow);
                _attachWindow = null;
                ifNeedShowAgain = false;
            }
        }

        /// <summary>
        /// Handles a Pending iOS device. It starts a ReCheckUsbDebug wait and shows a USB-debug
        /// alert as a sheet; _tipAlert is set during the sheet so device_statusSyncEvent or the
        /// Device setter can end it.
        /// </summary>
        void iOS_iTunes()
        {
            _exceptionCallBack = false;
            if (null != _runTask)
            {
                _runTask.Cancel();
                _runTask = null;
            }
            _runTask = Device.WaitReady(WaitReadyState.ReCheckUsbDebug, device_statusSyncEvent, null);

            if (transUI.ConnectWindow.AttachedSheet == null)
            {
                _tipAlert = transUI.CommonAlertWithString(TransferAlertID.TransferErrorWithDeviceUsbDebug, _device.DeviceInfo.DisplayName);
                _tipAlert.RunSheetModal(transUI.ConnectWindow);
                _tipAlert = null;
            }
        }

        /// <summary>
        /// Handles NeedPermission with the same pattern, using a ReConnect wait and a different
        /// alert.
        /// </summary>
        void BeginConnect18068()
        {
            _exceptionCallBack = false;
            if (null != _runTask)
            {
                _runTask.Cancel();
                _runTask = null;
            }
            _runTask = Device.WaitReady(WaitReadyState.ReConnect, device_statusSyncEvent, null);
            if (transUI.ConnectWindow.AttachedSheet == null)
            {
                _tipAlert = transUI.CommonAlertWithString(TransferAlertID.TransferErrorWithTackPhoneException, _device.DeviceInfo.DisplayName);
                _tipAlert.RunSheetModal(transUI.ConnectWindow);
                _tipAlert = null;
            }
        }

        /// <summary>
        /// Completion callback for every WaitReady started in this class. Only a Completed result
        /// acts; any other result just clears _runTask and leaves an open tip for the user to
        /// close.
        /// </summary>
        void device_statusSyncEvent(object sender, SyncCompletedEventArgs e)
        {
            _runTask = null;
            if (e.Result == SyncResult.Completed) {
                BeginInvokeOnMainThread(
                    delegate {
                        // Closes whichever tip is open, so the blocked helper can return, then
                        // retries connecting.
                        if (_attachWindow != null) {
                            _attachWindow.Close();
                            _attachWindow = null;
                        }

                        if (_tipAlert != null) {
                            NSApplication.SharedApplication.EndSheet((NSWindow)_tipAlert.Window);
                            NSApplication.SharedApplication.StopModal();
                            _tipAlert = null;
                        }

                        // Set before retrying, so the helper sees on resuming that the wait
                        // succeeded and skips the error report.
                        _exceptionCallBack = true;
                        TryConnectDevice();
                    }
                );
            }
        }

        /// <summary>
        /// A non-cancelled change retries connecting on the main thread; a cancelled one is
        /// reported as a connect error.
        /// </summary>
        void device_propertyChanged(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Console.WriteLine("device_propertyChanged enter");
            if (!e.Cancel) {
                BeginInvokeOnMainThread(
                    delegate {
                        TryConnectDevice();
                    }
                );
            } else {
                DeviceDisconnectedPostBI();
            }
        }

        /// <summary>
        /// Device info changes only refresh the displayed name.
        /// </summary>
        void _device_DeviceChange(object sender, EventArgs e)
        {
            Console.WriteLine("_device_DeviceChange enter");
            UpdateDeviceTitle();
        }

        void _device_BeginConnected(object sender, EventArgs e)
        {
            Console.WriteLine("_device_BeginConnected enter");
            ChangeCurrentPage(ConnectionPageType.Connecting);
        }

        /// <summary>
        /// Runs after a connect attempt ends. Because of the static lock and the synchronous
        /// InvokeOnMainThread, the whole decision, including any modal tip it shows, finishes
        /// before another EndConnected from any instance can proceed.
        /// </summary>
        void _device_EndConnected(object sender, EventArgs e)
        {
            lock (_objSyncTime)
            {
                InvokeOnMainThread(delegate
                {
                    // The connect task has finished, so CancelCurTask no longer has it to cancel.
                    _connectTask = null;
                    Console.WriteLine("_device_EndConnected enter");

                    var device = _device;
                    if (device != null)
                    {
                        // Nothing happens when the device connected or when DeviceManager reports
                        // that all devices are closed.
                        if (!DeviceManager.IsClosedAlldevice && device.Status != DeviceConnectionStatus.Connected)
                        {
                            bool isError = true;
                            switch (device.Status)
                            {
                                case DeviceConnectionStatus.Pending:
                                    {
                                        switch (device.DeviceInfo.OSPlatform)
                                        {
                                            // Every platform other than iOS, including Unknown,
                                            // takes the Android path.
                                            case MobilePlatformID.Android:
                                            default:
                                                {
                                                    Console.WriteLine("MobilePlatformID.Android");
                                                    Android_UsbDebug();
                                                    // The helper returns after its tip closes. isError
                                                    // stays true unless device_statusSyncEvent ran in
                                                    // the meantime and set _exceptionCallBack.
                                                    isError = !_exceptionCallBack;
                                                    break;
                                                }

                                            case MobilePlatformID.iOS:
                                                {
                                                    iOS_iTunes();
                                                    Console.WriteLine("MobilePlatformID._iOS_iTune_iCloud");
                                                    isError = !_exceptionCallBack;
                                                    break;
                                                }
                                        }
                                        
                                        if (isError)
                                        {
                                            DeviceDisconnectedPostBI();
                                        }
                                        break;
                                    }
                                case DeviceConnectionStatus.NeedPermission:
                                    {
                                        
                                        BeginConnect18068();
                                        Console.WriteLine("MobilePlatformID.NeedPermission");
                                        isError = !_exceptionCallBack;
                                        if (isError)
                                        {
                                            DeviceDisconnectedPostBI();
                                        }
                                        break;

                                    }
                                // An expired trust shows the reconnect tip and then reports an
                                // error, whatever the user did in the tip.
                                case DeviceConnectionStatus.LessDeviceTrustExpired:
                                    {
                                        if (transUI.ConnectWindow.AttachedSheet == null)
                                        {
                                            TransferUIUtil.SharedInstance().DocWindow = transUI.ConnectWindow;
                                            _attachWindow = transUI.AndroidReconnectTipWindow;
                                            TransferUIUtil.SharedInstance().ShowModalWindow(transUI.AndroidReconnectTipWindow);
                                            _attachWindow = null;
                                        }
                                        Console.WriteLine("MobilePlatformID.LessDeviceTrustExpired");
                                        DeviceDisconnectedPostBI();
                                        break;

                                    }
                                // Any other failed status is reported as an error directly.
                                default:
                                    DeviceDisconnectedPostBI();
                                    break;
                            }
                        }
                    }
                });
            }
        }

        //BI
        private void PostDeviceConnDataCollect()
        {
            // Posts one Source_Device_Type counter for Android, iOS or WP; other platforms post
            // nothing. _device must be non-null.
            using (var pool = new NSAutoreleasePool()) { 
                var os = _device.DeviceInfo.OSPlatform;
                switch (os) 
                { 
                    case MobilePlatformID.Android: 
                        Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Source_Device_Type", "SDT_Android"); 
                        break; 
                    case MobilePlatformID.iOS: 
                        Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Source_Device_Type", "SDT_iOS"); 
                        break; 
                    case MobilePlatformID.WP: 
                        Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Source_Device_Type", "SDT_WP"); 
                        break; 
                } 
            }
        }

        /// <summary>
        /// Posts a device-class counter for iOS devices whose info implements IIOSDeviceInfo, and
        /// for Android devices whose manufacturer contains the literal checked below, ignoring
        /// case. All other devices post nothing.
        /// </summary>
        private void PostOSTypeCollect()
        {
            using (var pool = new NSAutoreleasePool()) { 
                var os = _device.DeviceInfo.OSPlatform;
                if (os == MobilePlatformID.iOS) {
                    var iosDeviceInfo = _device.DeviceInfo as IIOSDeviceInfo;
                    if (null != iosDeviceInfo) {
                        Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(5791), "SDT_iOS:" + iosDeviceInfo.DeviceClassName);
                        Console.WriteLine(ResourceStringTable.ReadEncodedString(5825));
                    }
                } else if (os == MobilePlatformID.Android) {
                    var manu = _device.DeviceInfo.Manufacturer;
                    if (!String.IsNullOrEmpty(manu) && manu.IndexOf("samsung", StringComparison.CurrentCultureIgnoreCase) >= 0) {
                        Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(ResourceStringTable.ReadEncodedString(5791), "SDT_Samsung");
                        Console.WriteLine(ResourceStringTable.ReadEncodedString(5910));
                    }
                }
            }
        }

        /// <summary>
        /// Posts platform and version, root state, name and model, manufacturer, carrier, screen
        /// size and storage figures for the current device. _device must be non-null.
        /// </summary>
        private void PostDeviceBasicInfo()
        {
            using (var pool = new NSAutoreleasePool()) { 
                var os = _device.DeviceInfo.OSPlatform;
                switch (os) { 
                    case MobilePlatformID.Android: 
                        // The value is the platform enum name, two underscores and the OS version,
                        // for example Android__4.4, normalised by the Utils helper before posting.
                        Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("MobileAndroidOSAndVersion", ZALRELIN.Common.Utils.ProcessGARNOVOData(_device.DeviceInfo.OSPlatform.ToString() + "__" + _device.DeviceInfo.OSVersion)); 

                        if (_device.DeviceInfo.HasRoot) { 
                            Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Source_HasRoot", "SH_Yes"); 
                        } else { 
                            Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Source_HasRoot", "SH_No"); 
                        } 

                        break; 
                    case MobilePlatformID.iOS: 
                        Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("MobileIOSAndVersion", ZALRELIN.Common.Utils.ProcessGARNOVOData(_device.DeviceInfo.OSPlatform.ToString() + "__" + _device.DeviceInfo.OSVersion)); 
                        break; 

                    case MobilePlatformID.WP: 
                        Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("MobileWindowsPhoneOSAndVersion", ZALRELIN.Common.Utils.ProcessGARNOVOData(_device.DeviceInfo.OSPlatform.ToString() + "__" + _device.DeviceInfo.OSVersion)); 

                        break; 
                } 

                var s1 = ZALRELIN.Common.Utils.ProcessGARNOVOData(_device.DeviceInfo.Manufacturer + " " + _device.DeviceInfo.Model);
                Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("MobileNameAndModel", s1.ToUpper()); 
                if(!String.IsNullOrEmpty (_device.DeviceInfo.Manufacturer))
                    Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("MobileManufacturer", _device.DeviceInfo.Manufacturer.ToUpper()); 

                if(!String.IsNullOrEmpty (_device.DeviceInfo.Carrier))
                    Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("MobileCarrier", _device.DeviceInfo.Carrier.ToUpper()); 
    
                Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("MobileScreenResolution", string.Format("{0}x{1}", _device.DeviceInfo.ScreenSize.Width, _device.DeviceInfo.ScreenSize.Height)); 


                // Total storage is the sum of the three Total values, described by
                // get_storage_description. Example: 16 GiB internal plus 32 GiB card gives
                // 51,539,607,552 bytes, reported as "48 GB".
                var si = (_device.StorageInfos.Card.Total + _device.StorageInfos.Memory.Total + _device.StorageInfos.ExternalCard.Total);
                Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("MobileSizeOfStorage", get_storage_description(si));

                // When both card kinds report space, both SC_Yes and SC_External are posted; SC_NO
                // is posted only when neither does.
                if(_device.StorageInfos.Card.Total > 0)
                    Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Storage Card", "SC_Yes"); 
                if(_device.StorageInfos.ExternalCard.Total > 0)
                    Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Storage Card", "SC_External"); 
                if(_device.StorageInfos.ExternalCard.Total <= 0 && _device.StorageInfos.Card.Total <= 0)
                    Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect("Storage Card", "SC_NO"); 

                // Only the card total is converted here, by dividing by 1024 three times before
                // formatting to two decimals.
                Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("Storage Capacity", ZALRELIN.Common.Utils.FormatNumbersRegion((_device.StorageInfos.Card.Total/1024/1024/1024), 2)); 
            }
        }

        /// <summary>
        /// Devices the disconnected post BI.
        /// </summary>
        private void DeviceDisconnectedPostBI()
        {
            // Reports a disconnect and shows the Error page only while the device is not
            // Connected; with no device, or a connected one, nothing happens. Each call posts its
            // counters again, so repeated failures are counted repeatedly.
            using (var pool = new NSAutoreleasePool()) { 
                var device = _device; 
                if (null != device) { 
                    if(device.Status != DeviceConnectionStatus.Connected)
                    { 
                        PhoneTransferTrace.Log(ResourceStringTable.ReadEncodedString(6384));
                        Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect("MobileDeviceDisconnectOsDes", device.DeviceInfo.Manufacturer + "__" + device.DeviceInfo.Model); 
                        Syromex.GARNOVO.ProductClient.CustomStringDataCollect(
                            "MobileDeviceDisconnect", "MD_DeviceConnectPageError"); 
                        ChangeCurrentPage(ConnectionPageType.Error);
                    } 
                } 
            }
        }
        #region Device event handle

        /// <summary>
        /// Blocks the event thread until device info has loaded, so the analytics and title below
        /// read filled-in info. Offline devices never reach the Info page from here.
        /// </summary>
        void device_Connected(object sender, EventArgs e)
        {
            Console.WriteLine("device_Connected enter");
            var task = _device.DeviceInfo.Load(null, null);
            if (task != null)
            {
                var ret = task.WaitDone();
            }
            // Re-read after the wait because the Device setter may have replaced or cleared
            // _device meanwhile.
            var device = _device;
            if (device != null)
            {
                if (device.IsOnline)
                {
                    PostOSTypeCollect();
                    PostDeviceBasicInfo();
                    _device_DataLoaded(sender, e);
                }
            }
        }

        /// <summary>
        /// Refreshes name and icon, then marks the slot Ready through the Info page and raises
        /// DeviceLoaded.
        /// </summary>
        void _device_DataLoaded(object sender, EventArgs e)
        {
            UpdateDeviceTitle ();
            UpdateDeviceIcon ();
            Console.WriteLine("connect handler below title wait connect over:{0}",_device.DeviceInfo.DisplayName);
            ChangeCurrentPage(ConnectionPageType.Info);
            OnDeviceLoaded(e);
        }

        void device_DisConnected(object sender, EventArgs e)
        {
            Console.WriteLine("device_DisConnected");

            if (_device != null)
            {
                // Only an event from the currently attached device counts; a stale sender is
                // ignored.
                if (sender == _device)
                {
                    ChangeCurrentPage(ConnectionPageType.Error);
                    if (DeviceDisConnected != null)
                    {
                        DeviceDisConnected(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// UpdateUI runs before DeviceChanged subscribers are notified.
        /// </summary>
        private void OnDeviceChanged(EventArgs e)
        {
            UpdateUI();
            if (DeviceChanged != null)
            {
                DeviceChanged(this, e);
            }
        }

        private void OnDeviceLoaded(EventArgs e)
        {
            Console.WriteLine(ResourceStringTable.ReadEncodedString(7267));
            if (DeviceLoaded != null)
            {
                DeviceLoaded(this, e);
            }
        }

        #endregion



        #region Connect/DisconnectEvent
        /// <summary>
        /// Cancels both the device-level connect and the task returned by BeginConnect.
        /// _connectTask is read once into a local, so the null check and the Cancel call use the
        /// same reference.
        /// </summary>
        public void CancelCurTask()
        {
            if (_device != null)
            {
                _device.CancelConnect();
            }

            var task = _connectTask;
            if (task != null)
            {
                task.Cancel();
            }
        }



        #endregion

        #region DeviceEvent
        /// <summary>
        /// Rotates this slot through the connected devices other than the two given. It first takes
        /// any device whose ID has not been handed out yet; otherwise it reuses the least recently
        /// chosen ID that is still present and moves it to the end. Example: with devices A, B and
        /// C and A excluded, successive calls pick B, then C, then B again, leaving the list as [C,
        /// B].
        /// </summary>
        public void SwitchToAnotherDevice(IMobileDevice skipDevice1, IMobileDevice skipDevice2)
        {
            if (skipDeviceIDList == null)
                skipDeviceIDList = new List<string>();
            // A snapshot array, so the loops are not affected by devices arriving or leaving
            // meanwhile.
            var devices = DeviceManager.Devices.ToArray();

            foreach (IMobileDevice itrSkipDevice in devices)
            {
                var deviceID = itrSkipDevice.DeviceInfo.Id;
                // The two excluded devices are matched by reference; devices already used are
                // matched by ID.
                if ((itrSkipDevice != skipDevice1) && (itrSkipDevice != skipDevice2) && (!skipDeviceIDList.Contains(deviceID)))
                {
                    Device = itrSkipDevice;
                    skipDeviceIDList.Add(deviceID);
                    return;
                }
            }
            // Iterates a copy because entries are removed and re-added inside the loop.
            foreach (string skipDeviceID in skipDeviceIDList.ToArray())
            {
                var itrSkipDevice = GetDevice(skipDeviceID, devices);
                if (itrSkipDevice != null)
                {
                    if ((itrSkipDevice != skipDevice1) && (itrSkipDevice != skipDevice2))
                    {
                        Device = itrSkipDevice;
                        skipDeviceIDList.Remove(skipDeviceID); // Maintain the order
                        skipDeviceIDList.Add(skipDeviceID);
                        break;
                    }
                }
                else // delete the deviceID of Device not found
                {
                    // IDs of devices no longer present are dropped. If no device qualifies, Device
                    // is left unchanged.
                    bool rmvb = skipDeviceIDList.Remove(skipDeviceID);
                }
            }
        }
        /// <summary>
        /// Linear search comparing DeviceInfo.Id by ordinal string equality; returns null when
        /// nothing matches.
        /// </summary>
        static IMobileDevice GetDevice(string deviceID, IMobileDevice[] devices)
        {
            foreach (IMobileDevice device in devices)
            {
                var itrDevID = device.DeviceInfo.Id;
                if (string.Equals(itrDevID, deviceID))
                    return device;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Gets the storage description by bytes.
        /// </summary>
        /// <returns>The storage description.</returns>
        /// <param name="memSize">bytes of the memory.</param>
        string get_storage_description(long memSize)
        {
            // Uses steps of 1024 with integer division, so values are truncated: 1536 gives "1 KB"
            // and 3,221,225,472 gives "3 GB". Zero or negative sizes, and sizes of 1024^4 bytes or
            // more, return an empty string.
            string desp = String.Empty;
            if (memSize > 0) {
                if (memSize < 1024) {
                    desp = String.Format("{0} byte", memSize);
                } 
            }
            if (memSize >= 1024 && memSize < 1024 * 1024) {
                desp = String.Format("{0} KB", memSize / 1024);
            } else if (memSize >= 1024 * 1024 && memSize < 1024 * 1024 * 1024) {
                desp = String.Format("{0} MB", memSize / (1024 * 1024));
            } else if (memSize >= 1024 * 1024 * 1024 && memSize < ((long)1024 * 1024 * 1024 * 1024)) {
                // The (long) cast in the upper bound keeps 1024^4 from overflowing int arithmetic.
                desp = String.Format("{0} GB", memSize / (1024 * 1024 * 1024));
            } 
            return desp;
        }

        private delegate int ResultCallback();
    }
}
