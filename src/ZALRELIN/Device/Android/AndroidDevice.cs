/*
 * Models one Android phone reached over USB through an adb daemon or over Wi-Fi, and manages its
 * connection, restore mode and the managers that read its data. Connect marks the device
 * Connecting and runs USBConnect or WiFiConnect. Each of these opens the command channel through
 * the session manager and then loads storage information as a readiness check before marking the
 * device Connected. CancelConnect sets a shared cancel flag that both loops check between steps,
 * and it also interrupts whichever blocking call is in progress. Session events feed back into the
 * device: a dropped session resets the status, and heart checks keep restore mode alive.
 * AsyncConnectTask runs Connect in the background and turns the connection step events into a
 * progress percentage that never goes down.
 */
namespace ZALRELIN.Device.Android
{
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Threading;
    using ZALRELIN.Common;
    using ZALRELIN.Device;
    using ZALRELIN.Device.Android.Protocols;
    using ZALRELIN.Device.Android.Protocols.Packets;

    /// <summary>
    /// As ICancelTaskMgr, the device exposes the connect loop's current task and cancel flag, so
    /// other code can see and cancel the work of an attempt that is in progress.
    /// </summary>
    internal class AndroidDevice : IMobileDevice, IDisposable, ICancelTaskMgr
    {
        /// <summary>
        /// Set only by the constructors: USB for the constructor that takes only base info, WiFi
        /// for the two that take an address, and the enum default for the parameterless one.
        /// </summary>
        private DeviceConnectionMode connectionMode;
        /// <summary>
        /// Starts as Unknown. It is Connecting while Connect runs, and afterwards Connected,
        /// Offline, AuthenticationFailed, Missing or Unknown. Disabled is checked in several places
        /// but is only set through the internal Status setter.
        /// </summary>
        private DeviceConnectionStatus connectionStatus;
        private AndroidDeviceInfo deviceInfo;
        private DaemonManager daemonManager;
        /// <summary>
        /// Owns the Session whose events the constructor subscribes to. It is disposed in Dispose.
        /// </summary>
        private ZALRELIN.Device.Android.Protocols.SessionManager sessionMgr;

        #region Components in Android Device

        // Each manager is made on first use under lock (this): the program asks for them from several
        // threads at once, and a second manager made meanwhile would hide the one being loaded.
        private PhotoManager photoMgr;
        private MusicManager musicMgr;
        private VideoManager movieMgr;
        private ContactManager contactMgr;
        private SMSManager smsMgr;
        private FileManager fileMgr;
        private AppManager appMgr;
        private CallManager callLogMgr;
        private CalendarManager calendarMgr;

        /// <summary>
        /// Created on demand by the StorageInfos property. Its Load call is the last step of both
        /// connect paths, and only a completed load marks the device Connected.
        /// </summary>
        private StorageSpaceInfos storageInfos;

        /// <summary>
        /// Already created by the constructor, so the lazy check in the Statistics property only
        /// acts if the field is null.
        /// </summary>
        private Statistics statistics;

        private DeviceSettingManager settingsMgr;
        private FtpManager ftpMgr;
        private WipeManager wipeMgr;

        #endregion

        /// <summary>
        /// Target address for WiFiConnect. It can be changed later through Address, and the next
        /// connect uses the new value.
        /// </summary>
        private string wifiAddress;
        /// <summary>
        /// Set by CancelConnect and checked between every blocking step of the connect loops.
        /// Connect clears it before an attempt and again after the attempt has ended.
        /// </summary>
        internal bool isConnectionCancelled;
        private bool isRestoreMode;
        /// <summary>
        /// Holds the storage load task of a USB connect attempt, so CancelConnect can cancel it. It
        /// is also read and written through WorkingTask.
        /// </summary>
        private IAsyncTask currentTask;

        public event EventHandler BeginReboot;
        public event EventHandler EndReboot;

        public event EventHandler BeginConnected;
        public event EventHandler EndConnected;
        public event EventHandler Connected;
        public event EventHandler DisConnected;
        public event EventHandler EnteredRestoreMode;
        public event EventHandler LeavedRestoreMode;
        public event ConnectionStepChangedEventHandler ConnectStepChanged;
        public event DeviceShutdowningEventHandler Shutdowning;

        /// <summary>
        /// Subscribes to the session's events before anything else is set up, so a session change
        /// is handled from the start. Every other constructor chains to this one.
        /// </summary>
        public AndroidDevice()
        {
            this.sessionMgr = new ZALRELIN.Device.Android.Protocols.SessionManager(this);
            this.sessionMgr.Session.HeartCheck += OnSessionHeartCheck;
            this.sessionMgr.Session.BeginSession += OnBeginSession;
            this.sessionMgr.Session.DisConnected += OnSessionDisConnected;

            this.daemonManager = new DaemonManager(this);
            this.statistics = new Statistics(this);

            this.connectionStatus = DeviceConnectionStatus.Unknown;
        }

        /// <summary>
        /// USB device: the Wi-Fi address stays null, and the info is built from the base info
        /// alone.
        /// </summary>
        public AndroidDevice(DeviceBaseInfo info) : this()
        {
            this.connectionMode = DeviceConnectionMode.USB;
            this.deviceInfo = new AndroidDeviceInfo(this, info);
        }

        /// <summary>
        /// Wi-Fi device built from base info. The IMEI is passed to the info constructor and then
        /// assigned again together with the address.
        /// </summary>
        public AndroidDevice(DeviceBaseInfo info, string ipAddress, string IMEI) : this()
        {
            this.wifiAddress = ipAddress;
            this.connectionMode = DeviceConnectionMode.WiFi;
            this.deviceInfo = new AndroidDeviceInfo(this, info, IMEI);
            this.deviceInfo.WiFiAddress = ipAddress;
            this.deviceInfo.IMEI = IMEI;
        }


        /// <summary>
        /// Wi-Fi device built from raw fields rather than from base info.
        /// </summary>
        public AndroidDevice(string ipAddress, string manufacturer, string model, string IMEI, MobilePlatformID platform)
            : this()
        {
            this.wifiAddress = ipAddress;
            this.connectionMode = DeviceConnectionMode.WiFi;
            this.deviceInfo = new AndroidDeviceInfo(this, ipAddress, manufacturer, model, IMEI, platform);
        }



        /// <summary>
        /// Dispose(false) does nothing, so the finalizer releases no resources.
        /// </summary>
        ~AndroidDevice()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resets the data held by managers that already exist, then disposes the session manager.
        /// Both steps run only for an explicit Dispose.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                ResetAll();

                if (this.sessionMgr != null)
                    sessionMgr.Dispose();
            }
        }

        /// <summary>
        /// Compares by IMEI first when both devices have one. Otherwise two USB devices compare by
        /// Id, ignoring case. In all other cases, such as two Wi-Fi devices without an IMEI, only
        /// the same object is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            AndroidDevice d = obj as AndroidDevice;
            if (d != null)
            {
                if (!string.IsNullOrEmpty(d.deviceInfo.IMEI) && !string.IsNullOrEmpty(this.deviceInfo.IMEI))
                {
                    return object.Equals(d.deviceInfo.IMEI, this.deviceInfo.IMEI);
                }

                if (d.ConnectionMode == ConnectionMode && ConnectionMode == DeviceConnectionMode.USB)
                {
                    return string.Equals(d.deviceInfo.Id, this.deviceInfo.Id, StringComparison.InvariantCultureIgnoreCase);
                }
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Equal devices may match by IMEI or by USB Id, so no one field hashes them alike.
            return 0;
        }

        /// <summary>
        /// Subscribed in the constructor but has an empty body.
        /// </summary>
        private void OnBeginSession(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A session drop while connecting, or while the device is Disabled, is ignored. This keeps
        /// the status Connecting during the retry loop and stops a DisConnected event from being
        /// raised in the middle of an attempt.
        /// </summary>
        void OnSessionDisConnected(object sender, EventArgs e)
        {
            if (Status != DeviceConnectionStatus.Connecting
                && Status != DeviceConnectionStatus.Disabled)
            {
                connectionStatus = DeviceConnectionStatus.Unknown;
                OnDisConnected(e);
            }
        }

        /// <summary>
        /// Each heart check from the session drives the restore mode upkeep in OnRestoreModeHeart.
        /// </summary>
        private void OnSessionHeartCheck(object sender, EventArgs e)
        {
            OnRestoreModeHeart(sender);
        }

        /// <summary>
        /// Resets only managers that have already been created, plus the device info. The file,
        /// settings, FTP and wipe managers are left as they are.
        /// </summary>
        private void ResetAll()
        {
            if (deviceInfo != null)
                deviceInfo.Reset();

            if (photoMgr != null)
                photoMgr.Reset();
            if (musicMgr != null)
                musicMgr.Reset();
            if (movieMgr != null)
                movieMgr.Reset();
            if (contactMgr != null)
                contactMgr.Reset();
            if (smsMgr != null)
                smsMgr.Reset();
            
            if (appMgr != null)
                appMgr.Reset();
            if (callLogMgr != null)
                callLogMgr.Reset();
            if (calendarMgr != null)
                calendarMgr.Reset();

            if (storageInfos != null)
                storageInfos.Reset();

            if (statistics != null)
                statistics.Reset();
        }

        #region IMobileDevice Members
        /// <summary>
        /// 进入恢复模式
        /// </summary>
        /// <returns></returns>
        public bool EnterRestoreMode()
        {
            // The event is raised before the flag is set, so handlers still see IsRestoreMode as
            // false. The method returns true on every call.
            if (!isRestoreMode)
            {
                OnEnteredRestoreMode(EventArgs.Empty);
                isRestoreMode = true;
            }

            return isRestoreMode;
        }

        /// <summary>
        /// 离开恢复模式
        /// </summary>
        /// <returns></returns>
        public bool LeaveRestoreMode()
        {
            // Returns true only when the device was in restore mode. A second call returns false
            // and raises no event.
            if (isRestoreMode)
            {
                OnLeavedRestoreMode(EventArgs.Empty);
                isRestoreMode = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// 连接之前的检查（USB的驱动状态）
        /// </summary>
        /// <returns></returns>
        public DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            // For USB the result starts as HealthyDriver and AdbInterface. Exist and Normal are
            // added only when the adb interface node is found, so a missing interface yields just
            // the first two flags.
            if (connectionMode == DeviceConnectionMode.USB)
            {
                DeviceConnectPrepareStatus result = DeviceConnectPrepareStatus.HealthyDriver | DeviceConnectPrepareStatus.AdbInterface;
                IDeviceNodeInfo androidAdbIntf = deviceInfo.FindExpectInterface();
                if (androidAdbIntf != null)
                {
                    IDeviceNodeInfo devNode = deviceInfo.DeviceNode;
                    result |= DeviceConnectPrepareStatus.Exist;
                    result |= DeviceConnectPrepareStatus.Normal;
                    if (devNode.Status == DeviceNodeStatus.OK && androidAdbIntf.Status == DeviceNodeStatus.OK)
                    {
                        // 验证设备是正常驱动
                        if ((devNode.VID != 0x18D1 && devNode.VID != 0x04E8)
                            || (androidAdbIntf.ClassGuid == NativeMethods.AndroidWinUSBClassId)
                        )
                        {
                            result |= DeviceConnectPrepareStatus.Normal;
                        }
                    }
                }

                return result;
            }

            // A Wi-Fi device has no local driver to check, so all four flags are reported.
            return DeviceConnectPrepareStatus.HealthyDriver | DeviceConnectPrepareStatus.AdbInterface | DeviceConnectPrepareStatus.Exist | DeviceConnectPrepareStatus.Normal;
        }

        /// <summary>
        /// 直接连接
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // The guards run in this order. Disabled returns false, an already connected device
            // returns true, and a second caller during a running attempt gets false at once
            // instead of waiting for it.
            if (Status == DeviceConnectionStatus.Disabled) return false;
            if (IsOnline)
                return true;
            if (connectionStatus == DeviceConnectionStatus.Connecting)
                return false;

            // The status becomes Connecting before BeginConnected is raised. CancelConnect acts
            // only in this state, so a cancel that arrived before this line has no effect on the
            // attempt.
            connectionStatus = DeviceConnectionStatus.Connecting;
            this.isConnectionCancelled = false;
            OnBeginConnected(EventArgs.Empty);

            try
            {
                if (connectionMode == DeviceConnectionMode.USB)
                    return USBConnect();
                else
                    return WiFiConnect(this.wifiAddress);
            }
            finally
            {
                // After a cancelled attempt the status is already back to Unknown, so DisConnect
                // only closes any command session the attempt opened. EndConnected is raised on
                // every path, including exceptions.
                if (isConnectionCancelled)
                    this.DisConnect();
                OnEndConnected(EventArgs.Empty);
                this.isConnectionCancelled = false;
            }
        }

        /// <summary>
        /// Starts the connect in the background. Pass the returned task to EndConnect to wait for
        /// it or cancel it.
        /// </summary>
        public IAsyncTask BeginConnect(AsyncCallback callback, object state)
        {
            AsyncTask task = GetConnectTask(callback, state);
            task.Start();

            return task;
        }

        /// <summary>
        /// Returns an unstarted task. WaitReadyWorker runs it through ExecuteTask instead of Start.
        /// </summary>
        internal AsyncTask GetConnectTask(AsyncCallback callback, object state)
        {
            return new AsyncConnectTask(this, callback, state);
        }

        /// <summary>
        /// Cancels or blocks until done. A task that is not a connect task is ignored.
        /// </summary>
        public void EndConnect(IAsyncTask task, bool isCancel)
        {
            AsyncConnectTask t = task as AsyncConnectTask;
            if (t != null)
            {
                if (isCancel)
                    t.Cancel();
                else
                    t.WaitDone();
            }
        }

        /// <summary>
        /// Makes up to three attempts, indexed by i. Each attempt starts the daemon, waits briefly,
        /// opens the USB command channel for the PSN, and loads storage info with a 20-second
        /// limit. The outer while loop exists only so that an offline error on the first attempt
        /// can be repaired and the inner loop re-entered. Every other path reaches the break at its
        /// end. Failures are mapped to Offline or AuthenticationFailed, or else end as Unknown.
        /// </summary>
        private bool USBConnect()
        {
            const int RetryCount = 3;
            const int SleepTime = 2 * 1000;
            // The pause after a daemon start: 500 ms on the first try, and 1000 ms once an attempt
            // has started the daemon but not finished connecting.
            int offsetTime = 500;
            int i = 0;

            // Set after the first failed attempt so that the next attempt stops the daemon before
            // starting it again.
            bool stopDaemon = false;
            // Makes sure the daemon is uninstalled and reinstalled at most once per connect.
            bool previousUsbConnectFailed = false;

            if (isConnectionCancelled)
                return false;

            while (true)
            {
                try
                {
                    while (i < RetryCount && !isConnectionCancelled)
                    {
                        // Called on every attempt. The argument is false only on the first
                        // attempt.
                        deviceInfo.FixPSN(i > 0);
                        try
                        {
                            if (stopDaemon)
                            {
                                //先卸载
                                Trace.WriteLine("stop daemon...");
                                // Progress maps this step to 20%, but AsyncConnectTask never moves
                                // progress backwards, so after the 40% step of the first attempt
                                // it has no visible effect.
                                OnConnectStepChanged(ConnectionStep.BeginOperateDaemon); //20%
                                daemonManager.Stop();
                                stopDaemon = false;
                            }

                            Trace.WriteLine("start daemon...");

                            if (isConnectionCancelled)
                                break;

                            OnConnectStepChanged(ConnectionStep.StartDaemon); //30%
                            // A false result skips the channel steps and goes to the reinstall
                            // branch below, provided this is not the first attempt.
                            if (daemonManager.Start())
                            {
                                if (isConnectionCancelled)
                                    break;

                                Thread.Sleep(offsetTime);
                                if (isConnectionCancelled)
                                    break;

                                OnConnectStepChanged(ConnectionStep.ConnectDaemonCommandChannel); //40%

                                // Once the channel is open, a pending daemon update repeats the
                                // attempt through continue. That repeat does not increment i and
                                // does not sleep, so it does not use up a retry.
                                if (sessionMgr.ConnectUsbCommandChannel(deviceInfo.PSN))
                                {
                                    if (isConnectionCancelled)
                                        break;

                                    //需要更新客户端
                                    if (daemonManager.CheckUpdateDaemon())
                                    {
                                        //等客户端自动重起后重新检查
                                        continue;
                                    }

                                    if (isConnectionCancelled)
                                        break;

                                    if (sessionMgr.Session.InSession)
                                    {
                                        //检查对端容量，如果存储根目录不存在就会刷掉
                                        OnConnectStepChanged(ConnectionStep.CheckStorageInfo); //80%

                                        // Stored in currentTask so that CancelConnect can cancel
                                        // the load while this thread waits on it.
                                        currentTask = StorageInfos.Load(null, null);
                                        // If the load does not report done within 20 seconds, the
                                        // session is closed and the attempt counts as failed.
                                        if (currentTask.WaitDone(20 * 1000))
                                        {
                                            if (isConnectionCancelled)
                                                break;

                                            // Cleared before the status changes, so WorkingTask
                                            // does not keep returning a finished task.
                                            currentTask = null;

                                            // The status is set before the events are raised, so
                                            // Connected handlers already see IsOnline as true.
                                            connectionStatus = DeviceConnectionStatus.Connected;
                                            OnConnectStepChanged(ConnectionStep.DeviceConnected); //100%
                                            OnConnected(EventArgs.Empty);
                                            return true;
                                        }

                                        currentTask = null;

                                        //没拿到空间信息可能是手机还没有加载完毕
                                        sessionMgr.Session.DisConnect();

                                        //不直接完成，回退后尝试再连接
                                    }
                                }

                                // Reached whenever the daemon started but the attempt did not end
                                // in Connected. This includes a channel that failed to open and a
                                // session that was not established.
                                offsetTime = 1000;

                                // The first failure does not pay the 2-second sleep. For example,
                                // when i is 0 the next pass has i equal to 1, stopDaemon set,
                                // offsetTime at 1000 ms, and starts right away.
                                if (i == 0)
                                {
                                    stopDaemon = true;
                                    i++;
                                    continue;
                                }
                            }
                            else if (i > 0 && !previousUsbConnectFailed)
                            {
                                //卸载驱动重来
                                Trace.WriteLine("daemon start failed");
                                // Only the first daemon start failure from the second attempt on
                                // triggers the reinstall. If installing fails, the whole inner
                                // loop ends.
                                previousUsbConnectFailed = true;
                                daemonManager.UnInstallDaemon(true);
                                if (!daemonManager.InstallDaemon())
                                    break;
                            }
                        }
                        catch (DeviceNotFoundException)
                        {
                        }
                        catch (DaemonNotExistsException)
                        {
                            // A missing daemon is installed and the attempt is counted. A failed
                            // install ends the inner loop, and the status becomes Unknown.
                            if (!daemonManager.InstallDaemon())
                                break;
                        }

                        // Counts the attempt on every path that did not break or continue,
                        // including a swallowed DeviceNotFoundException.
                        i++;
                        if (isConnectionCancelled)
                            break;

                        // Every counted failure waits 2 seconds before the next try. After the
                        // third failure it still waits before the loop condition ends the loop.
                        Thread.Sleep(SleepTime);
                    }
                }
                catch (AdbDeviceOfflineException)
                {
                    // Caught outside the inner loop, so the whole loop stops. Only on the first
                    // attempt, and only if FixOffline succeeds, does i become 1 and the inner loop
                    // run again for the two remaining attempts.
                    if (i == 0)
                    {
                        if (deviceInfo.FixOffline())
                        {
                            i++;
                            continue;
                        }
                    }

                    // Stays Offline after the method returns, because only Connecting is turned
                    // back to Unknown below.
                    connectionStatus = DeviceConnectionStatus.Offline;
                }
                catch (DeviceNeedAuthException)
                {
                    // Kept after the method returns, and IsAuth reports false from now on.
                    connectionStatus = DeviceConnectionStatus.AuthenticationFailed;
                }
                catch (DeviceNotFoundException)
                {
                }
                catch (Exception exp)
                {
                    Trace.WriteLine(exp.Message);
                }

                // Every path out of the try except the offline repair ends the outer loop here.
                break;
            }

            // A plain failure or a cancel leaves Unknown. Offline and AuthenticationFailed are
            // kept so callers can tell why the connect failed.
            if (connectionStatus == DeviceConnectionStatus.Connecting)
                connectionStatus = DeviceConnectionStatus.Unknown;

            return false;
        }

        /// <summary>
        /// Makes up to three attempts to open the Wi-Fi command channel at the address, with no
        /// daemon start. Each attempt still checks for a daemon update and then runs the 20-second
        /// storage load. The wait after each failed attempt grows: 1 s, then 2 s, then 3 s, even
        /// after the last attempt unless it was cancelled.
        /// </summary>
        private bool WiFiConnect(string address)
        {
            int offsetTime = 1000;

            for (int i = 0; i < 3; i++)
            {
                if (isConnectionCancelled)
                    break;

                // Unlike the USB path, continue here still increments i in the for loop, so a
                // pending daemon update uses up one of the three attempts. It skips the growing
                // sleep.
                OnConnectStepChanged(ConnectionStep.ConnectDaemonCommandChannel);

                if (sessionMgr.ConnectWifiCommandChannel(address))
                {
                    if (isConnectionCancelled)
                        break;

                    //需要更新客户端
                    if (daemonManager.CheckUpdateDaemon())
                    {
                        //等客户端自动重起后重新检查
                        continue;
                    }
                    else
                    {
                        if (isConnectionCancelled)
                            break;

                        if (sessionMgr.Session.InSession)
                        {
                            if (isConnectionCancelled)
                                break;

                            //检查对端容量，如果存储根目录不存在就会刷掉
                            OnConnectStepChanged(ConnectionStep.CheckStorageInfo);

                            // Kept in a local variable rather than in currentTask.
                            IAsyncTask task = StorageInfos.Load(null, null);
                            if (task.WaitDone(20 * 1000))
                            {
                                if (isConnectionCancelled)
                                    break;

                                connectionStatus = DeviceConnectionStatus.Connected;
                                OnConnectStepChanged(ConnectionStep.DeviceConnected);
                                OnConnected(EventArgs.Empty);
                                return true;
                            }
                            else
                            {
                                //没拿到空间信息可能是手机还没有加载完毕
                                sessionMgr.Session.DisConnect();

                                //不直接完成，回退后尝试再连接
                            }
                        }
                    }
                }

                if (isConnectionCancelled)
                    break;

                Thread.Sleep(offsetTime);
                offsetTime = offsetTime + 1000;
            }

            // Every way out other than success leaves Unknown. There is no Offline or
            // authentication state on this path.
            connectionStatus = DeviceConnectionStatus.Unknown;
            return false;
        }

        /// <summary>
        /// Internal so that code outside this class can also report connection steps through the
        /// same event.
        /// </summary>
        internal void OnConnectStepChanged(ConnectionStep step)
        {
            OnConnectStepChanged(new ConnectionStepChangedEventArgs(step));
        }

        private void OnConnectStepChanged(ConnectionStepChangedEventArgs e)
        {
            // The handler is copied to a local first, so a handler removed on another thread
            // between the null check and the call does not cause a null call. The other raise
            // methods below use the same pattern.
            ConnectionStepChangedEventHandler h = ConnectStepChanged;
            if (h != null)
                h(this, e);
        }

        /// <summary>
        /// Does nothing unless an attempt is running. The flag is set first so the loops stop at
        /// their next check. Then each blocking call that may be in progress is interrupted: the
        /// daemon version query, the app manager query if that manager exists, the session connect
        /// and the storage load.
        /// </summary>
        public void CancelConnect()
        {
            if (Status == DeviceConnectionStatus.Connecting)
            {
                this.isConnectionCancelled = true;

                if (daemonManager != null)
                {
                    daemonManager.CancelGetVersion();
                }

                if (appMgr != null)
                {
                    appMgr.CancelGetAllowUnMarket();
                }

                sessionMgr.CancelConnect();

                if (currentTask != null)
                {
                    currentTask.Cancel();
                }
            }
        }

        /// <summary>
        /// Runs WaitReadyWorker in the background, with the expected state passed as its user
        /// state.
        /// </summary>
        public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(WaitReadyWorker, expectState, completed, userState);
            task.Start();

            return task;
        }

        /// <summary>
        /// For ADBDevice, returns true if a single adb state query returns any text. For other
        /// states, it waits for the device in 10-second slices, retrying adb authorization once
        /// after the first timeout, and returns false if cancelled. For CommandChannel it then runs
        /// connect tasks 3 seconds apart until the device is online or the wait is cancelled.
        /// </summary>
        private bool WaitReadyWorker(AsyncTask task, object userState)
        {
            bool result = false;
            WaitReadyState expectState = (WaitReadyState)userState;
            string state = string.Empty;

            //先看一下当前的状态
            if (expectState == WaitReadyState.ADBDevice)
            {
                state = AdbHelper.GetDeviceState(this, deviceInfo.PSN);
            }

            if (expectState == WaitReadyState.ADBDevice)
            {
                return !string.IsNullOrEmpty(state);
            }
            else
            {
                //如果需要认证，再试一次
                bool hasRetryAuth = false;

                //等待设备上线
                IAsyncTask waitDeviceTask = AdbHelper.WaitForDevice(this, deviceInfo.PSN, (SyncCompletedHandler)null, null);
                // The loop ends only when the device wait completes or the task is cancelled. When
                // it ends without a cancel, result is true.
                while (!(result = task.WaitTaskDone(waitDeviceTask, 10 * 1000)))
                {
                    if (task.IsCancelled)
                        return false;

                    //尝试让设备的验证过去
                    if (!hasRetryAuth)
                    {
                        hasRetryAuth = true;
                        bool t = AdbHelper.RetryAuth(this, deviceInfo.PSN);
                    }
                }

                if (result && expectState == WaitReadyState.CommandChannel)
                {
                    // An already connected device skips the connect loop.
                    result = IsOnline;
                    while (!task.IsCancelled && !result)
                    {
                        result = task.ExecuteTask(this.GetConnectTask(null, null));
                        if (!task.IsCancelled && !result)
                        {
                            task.Sleep(3000);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// While in restore mode, each heart check restarts the daemon of a connected USB device
        /// and ignores any failure. A Wi-Fi device that is still connected is left alone. Any
        /// device that is not connected leaves restore mode, which raises LeavedRestoreMode.
        /// </summary>
        private void OnRestoreModeHeart(object sender)
        {
            if (isRestoreMode)
            {
                if (IsOnline)
                {
                    if (connectionMode == DeviceConnectionMode.USB)
                    {
                        try
                        {
                            bool r = daemonManager.Start();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    LeaveRestoreMode();
                }
            }
        }

        /// <summary>
        /// 断开命令通道，设备仍保留在系统中
        /// </summary>
        public bool DisConnect()
        {
            // A Disabled device returns false and is not touched. An attempt in progress is
            // cancelled first so its loop stops, then the command session is closed. The status is
            // not changed by this method.
            if (Status == DeviceConnectionStatus.Disabled) return false;

            switch (connectionStatus)
            {
                case DeviceConnectionStatus.Connecting:
                    CancelConnect();
                    break;
            }

            sessionMgr.CloseCommandSession();

            return true;
        }
        /// <summary>
        /// 断开连接并从系统中移除设备
        /// </summary>
        /// <returns></returns>
        public bool Eject()
        {
            // After disconnecting, a USB device waits up to 3 seconds, checking every millisecond,
            // for the status to leave Connected. The tick subtraction gives the elapsed time
            // correctly even if the tick count wraps.
            DisConnect();

            if (connectionMode == DeviceConnectionMode.USB)
            {
                int beginTick = Environment.TickCount;
                while (IsOnline && Environment.TickCount - beginTick < 3000)
                    Thread.Sleep(1);

                string[] devs = AdbHelper.GetAdbDevices();
                bool exists = Array.Exists<string>(devs, item => item == this.deviceInfo.PSN);
                // The adb server is killed only when no other device is listed: either the list is
                // empty, or this device's PSN is the only entry.
                if (devs.Length == 0 || (exists && devs.Length == 1))
                {
                    //没有第三方被监控
                    AdbHelper.KillADBServer();
                }
            }

            // The status is Missing before the return, so IsOnline is false and the method returns
            // true on every call.
            connectionStatus = DeviceConnectionStatus.Missing;

            return !IsOnline;
        }

        /// <summary>
        /// Always false: this device type does not power off from here.
        /// </summary>
        public bool Shutdown()
        {
            return false;
        }

        public bool Reboot()
        {
            // Shutdowning handlers run first, and if any of them sets Cancel, the adb command is
            // not sent. Otherwise the reboot counts as successful when adb returns no output.
            return OnShutdowning(DeviceShutdownKind.Reboot) 
                && string.IsNullOrEmpty(AdbHelper.Execute(this, "reboot", this.deviceInfo.PSN));
        }

        #endregion

        public IAsyncTask ResetFactory(SyncCompletedHandler completed, object userState)
        {
            if (this.Status != DeviceConnectionStatus.Connected)
                throw new InvalidOperationException("Only online device can be reset");

            // Only a Connected device can be reset. The progress callback passed in is empty, so
            // only completion reaches the caller.
            IAsyncTask task = OthersOperator.ResetFactory(this.Session, (sender, e) => { }, completed, userState);
            return task;
        }

        public bool IsStorageExists
        {
            get
            {
                bool exists = false;

                // True only when a card was reported with a total size above zero. The field is
                // read directly, not through the lazily created StorageInfos property.
                if (this.storageInfos.Card != null)
                {
                    exists = this.storageInfos.Card.Total > 0;
                }
                return exists;
            }
        }

        public bool IsRestoreMode
        {
            get { return isRestoreMode; }
        }

        public bool IsOnline
        {
            get
            {
                return Status == DeviceConnectionStatus.Connected;
            }
        }

        /// <summary>
        /// False once a connect found the phone waiting for the user to allow this computer's adb key.
        /// </summary>
        public bool IsAuth()
        {
            // True in every other status, including before any connect attempt.
            return connectionStatus != DeviceConnectionStatus.AuthenticationFailed;
        }

        public bool IsBlockingEvents
        {
            get
            {
                return deviceInfo.DriverInstallState == DeviceDriverInstallState.Banned;
            }
            // Setting true bans driver installation. Setting false clears only a Banned state back
            // to Unknow and leaves any other install state as it is.
            set
            {
                if (value)
                    deviceInfo.DriverInstallState = DeviceDriverInstallState.Banned;
                else if (deviceInfo.DriverInstallState == DeviceDriverInstallState.Banned)
                    deviceInfo.DriverInstallState = DeviceDriverInstallState.Unknow;
            }
        }

        #region IMobileDevice 属性

        public DeviceConnectionStatus Status
        {
            get { return connectionStatus; }
            // The internal setter lets other classes set states such as Disabled that this class
            // does not set itself.
            internal set { connectionStatus = value; }
        }

        public bool IsConnectionCancelled
        {
            get { return this.isConnectionCancelled; }
        }

        /// <summary>
        /// 连接方式：通过USB，或者wifi
        /// </summary>
        public DeviceConnectionMode ConnectionMode
        {
            get { return connectionMode; }
        }

        /// <summary>
        /// wifi地址
        /// </summary>
        public string Address
        {
            get
            {
                return this.wifiAddress;
            }
            set
            {
                this.wifiAddress = value;
            }
        }


        public int Port
        {
            get
            {
                // Comes from the session manager, so it reflects the channel that was last opened.
                return sessionMgr.CommandPort;
            }
        }


        /// <summary>
        /// Andriod设备基本信息
        /// </summary>
        public AndroidDeviceInfo DeviceInfo
        {
            get { return deviceInfo; }
        }
        IDeviceInfo IMobileDevice.DeviceInfo
        {
            get { return this.DeviceInfo; }
        }
        
        internal DaemonManager DaemonManager
        {
            get { return daemonManager; }
        }
        IDaemonManager IMobileDevice.DaemonManager
        {
            get { return this.DaemonManager; }
        }

        public IWipeManager WipeManager
        {
            get
            {
                // The lock makes the check and the creation one step, so threads that read the
                // property at the same time get the same instance. Every lazy manager property
                // below follows this pattern.
                lock (this) if (wipeMgr == null)
                    wipeMgr = new ZALRELIN.Device.Android.WipeManager(this);

                return wipeMgr;
            }
        }

        public IScanManager ScanManager
        {
            get
            {
                // No scan manager exists for this device type, so callers get null.
                return null;
            }
        }

        public DeviceCapacitabilities Capacitabilities
        {
            get
            {
                DeviceCapacitabilities caps = DeviceCapacitabilities.Chat |             //即时通信
                        DeviceCapacitabilities.Contact |                                //通讯录
                        DeviceCapacitabilities.Calendar |
                        DeviceCapacitabilities.FileExplorer |                                //资源管理器
                        DeviceCapacitabilities.Music |                                  //音乐支持
                        DeviceCapacitabilities.Picture |                                //图片支持
                        DeviceCapacitabilities.Video |                                  //视频支持
                        DeviceCapacitabilities.CallHistory |                            //所有通话记录
                        DeviceCapacitabilities.SMS |                                    //短消息支持
                        DeviceCapacitabilities.Settings |                               //设备设置支持
                        DeviceCapacitabilities.Application |                            //设备里的应用程序支持
                        DeviceCapacitabilities.BackupRestore |                          //设备的备份与还原支持
                        DeviceCapacitabilities.Wipe |                                   //擦除支持
                        DeviceCapacitabilities.DeviceInfo |                             //设备信息
                        DeviceCapacitabilities.UserInfo |                               //用户信息
                        DeviceCapacitabilities.DataTransferInOut;                       //支持数据中心中各个数据的导入导出
                // FTP management is offered only for USB connections. Every other capability is
                // reported for both modes.
                if (connectionMode == DeviceConnectionMode.USB)
                    caps |= DeviceCapacitabilities.FtpManager;

                return caps;
            }
        }


        /// <summary>
        /// Session共享属性
        /// </summary>
        public Session Session
        {
            get { return sessionMgr.Session; }
        }

        public bool IsMMSSession
        {
            // Write-only, and passed straight to the session manager.
            set
            {
                sessionMgr.IsMMSSession = value;
            }
        }

        /// <summary>
        /// 新建一个文件传送会话
        /// </summary>
        internal FileTransferSession NewFileSession
        {
            get { return sessionMgr.NewFileSession; }
        }

        internal TransferCoordinator TransferCoord
        {
            get { return sessionMgr.TransferCoord; }
        }

        internal bool SupportStreamMode
        {
            get { return daemonManager.SupportStreamMode; }
        }
        #endregion

        #region IMobileDevice子模块接口属性
        IStorageSpaceInfos IMobileDevice.StorageInfos
        {
            get { return this.StorageInfos; }
        }

        /// <summary>
        /// 磁盘信息管理器
        /// </summary>
        public StorageSpaceInfos StorageInfos
        {
            get
            {
                lock (this) if (storageInfos == null)
                    storageInfos = new StorageSpaceInfos(this);

                return storageInfos;
            }
        }


        /// <summary>
        /// Normally returns the instance created in the constructor.
        /// </summary>
        public Statistics Statistics
        {
            get
            {
                lock (this) if (statistics == null)
                    statistics = new Statistics(this);
                return statistics;
            }
        }
        IDataStatistics IMobileDevice.Statistics
        {
            get { return this.Statistics; }
        }


        public IDeviceSettings Settings
        {
            get
            {
                lock (this) if (settingsMgr == null)
                    settingsMgr = new DeviceSettingManager(this);

                return settingsMgr;
            }
        }

        public FileManager FileManager
        {
            get
            {
                lock (this) if (fileMgr == null)
                    fileMgr = new FileManager(this);

                return fileMgr;
            }
        }
        IFileManager IMobileDevice.FileManager
        {
            get { return this.FileManager; }
        }

        public IAppManager AppManager
        {
            get
            {
                // CancelConnect checks appMgr directly, so an app manager that was never requested
                // is not created just to be cancelled.
                lock (this) if (appMgr == null)
                    appMgr = new AppManager(this);

                return appMgr;
            }
        }

        public ContactManager ContactManager
        {
            get
            {
                lock (this) if (contactMgr == null)
                    contactMgr = new ContactManager(this);

                return contactMgr;
            }
        }
        IContactManager IMobileDevice.ContactManager
        {
            get { return this.ContactManager; }
        }

        public ISmsManager SmsManager
        {
            get
            {
				lock (this) if (smsMgr == null)
					smsMgr = new SMSManager(this);

                return smsMgr;
            }
        }

        public IPhotoManager PhotoManager
        {
            get
            {
                lock (this) if (photoMgr == null)
                    photoMgr = new PhotoManager(this);

                return photoMgr;
            }
        }

        public IMusicManager MusicManager
        {
            get
            {
                lock (this) if (musicMgr == null)
                    musicMgr = new MusicManager(this);

                return musicMgr;
            }
        }

        public IVideoManager VideoManager
        {
            get
            {
                lock (this) if (movieMgr == null)
                    movieMgr = new VideoManager(this);
                return movieMgr;
            }
        }

        public IMediaLibManager MediaManager
        {
            get
            {
                // Always null for this device type.
                return null;
            }
        }

        public ICalendarManager CalendarManager
        {
            get
            {
                lock (this) if (calendarMgr == null)
                    calendarMgr = new CalendarManager(this);
                return calendarMgr;
            }
        }

        public ICallManager CallManager
        {
            get
            {
                lock (this) if (callLogMgr == null)
                    callLogMgr = new CallManager(this);

                return callLogMgr;
            }
        }

        public IFtpManager FtpManager
        {
            get
            {
                lock (this) if (ftpMgr == null)
                    ftpMgr = new FtpManager(this);
                return ftpMgr;
            }
        }
        #endregion

        #region ICancelTaskMgr 成员

        /// <summary>
        /// The same field that the USB connect loop sets for its storage load, so a task set here
        /// can be cancelled by CancelConnect while an attempt is running.
        /// </summary>
        public IAsyncTask WorkingTask
        {
            get
            {
                return currentTask;
            }
            set
            {
                this.currentTask = value;
            }
        }

        public bool IsCancelled
        {
            // Reports the connect cancel flag, which Connect clears at the start and end of each
            // attempt.
            get { return this.isConnectionCancelled; }
        }

        #endregion

        #region Framework Event

        private void OnBeginConnected(EventArgs e)
        {
            EventHandler h = BeginConnected;
            if (h != null)
                h(this, e);
        }

        internal void OnEndConnected(EventArgs e)
        {
            EventHandler h = EndConnected;
            if (h != null)
                h(this, e);
        }

        private void OnConnected(EventArgs e)
        {
            EventHandler h = Connected;
            if (h != null)
                h(this, e);
        }

        /// <summary>
        /// The status becomes Unknown before handlers run, so they already see the device as
        /// offline.
        /// </summary>
        private void OnDisConnected(EventArgs e)
        {
            this.connectionStatus = DeviceConnectionStatus.Unknown;

            EventHandler h = DisConnected;
            if (h != null)
                h(this, e);
        }

        private void OnEnteredRestoreMode(EventArgs e)
        {
            EventHandler h = EnteredRestoreMode;
            if (h != null)
                h(this, e);
        }

        private void OnLeavedRestoreMode(EventArgs e)
        {
            EventHandler h = LeavedRestoreMode;
            if (h != null)
                h(this, e);
        }

        private void OnShutdowning(DeviceShutdowningEventArgs e)
        {
            DeviceShutdowningEventHandler handler = Shutdowning;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Returns true unless a handler set Cancel on the shared event args, and Reboot uses this
        /// to decide whether to proceed.
        /// </summary>
        private bool OnShutdowning(DeviceShutdownKind kind)
        {
            DeviceShutdowningEventArgs e = new DeviceShutdowningEventArgs(kind);
            OnShutdowning(e);

            return !e.Cancel;
        }

        #endregion

        #region SessionManager Event
        protected void OnBeginReboot(EventArgs e)
        {
            EventHandler h = BeginReboot;
            if (h != null)
                h(this, e);
        }

        protected void OnEndReboot(EventArgs e)
        {
            EventHandler h = EndReboot;
            if (h != null)
                h(this, e);
        }

        /// <summary>
        /// Has an EventHandler signature so it can be subscribed to another object's event, and it
        /// forwards that event as BeginReboot.
        /// </summary>
        public void WillReboot(object sender, EventArgs e)
        {
            OnBeginReboot(e);
        }

        /// <summary>
        /// Forwards the event it receives as EndReboot.
        /// </summary>
        public void RebootFinished(object sender, EventArgs e)
        {
            OnEndReboot(e);
        }
        #endregion

        internal void CloseCommandSession()
        {
            sessionMgr.CloseCommandSession();
        }

        public void RemoveTransferSession(FileTransferSession ses)
        {
            // The local port binding is removed before the session is removed from the manager.
            sessionMgr.UnBindlocalFilePort(ses.Port);
            sessionMgr.RemoveTransferSession(ses);
        }

        /// <summary>
        /// Returns null for Wi-Fi devices, and also when capturing fails, because errors are
        /// swallowed. Images are rotated by model and shape. For example, an 800x480 image from a
        /// v880 is turned 180 degrees and keeps its size, and then, because width is at least
        /// height, turned another 90 degrees to 480x800.
        /// </summary>
        public System.Drawing.Bitmap GetScreenshot()
        {
            if (connectionMode != DeviceConnectionMode.USB)
                return null;

            Screenshot screenshot = new Screenshot(deviceInfo.PSN);
            Bitmap image = null;
            try
            {
                image = screenshot.GetScreenshot();
            }
            catch { }
            
            if (image != null)
            {
                const string NookColor = "a500";
                // Matching is done on the lowercased model, so the lowercase constants match any
                // case of the model name.
                string temp = this.deviceInfo.Model.ToLower();

                if (temp.Contains(NookColor))
                {
                    image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                else
                {
                    if (temp.Contains("v880") || temp.Contains("p7500")) image.RotateFlip(RotateFlipType.Rotate180FlipNone);

                    if (image.Width >= image.Height)
                    {
                        if (temp.Contains("p1000")) image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        else image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// Runs Connect on a background task and reports progress from the device's connection step
        /// events.
        /// </summary>
        class AsyncConnectTask : AsyncTask
        {
            private AndroidDevice device;
            /// <summary>
            /// The highest percent reported so far. It keeps progress moving only forward across
            /// retries.
            /// </summary>
            private int maxPercent;

            public AsyncConnectTask(AndroidDevice device, AsyncCallback callback, object state)
                : base(callback, state)
            {
                this.device = device;
            }

            /// <summary>
            /// While an attempt is running, cancelling goes through the device's cancel flag so the
            /// connect loop stops cleanly. Otherwise the base task cancel is used.
            /// </summary>
            public override void Cancel()
            {
                if (device.Status == DeviceConnectionStatus.Connecting)
                {
                    device.CancelConnect();
                }
                else
                {
                    base.Cancel();
                }
            }

            protected override bool OnWork(object userState)
            {
                // Reports 10% before any step event arrives.
                OnProgressIf(10);

                // Subscribed only for the duration of Connect and removed in finally, so a failed
                // task leaves no handler on the device.
                device.ConnectStepChanged += device_ConnectStepChanged;
                bool result = false;
                try
                {
                    result = device.Connect();
                }
                finally
                {
                    device.ConnectStepChanged -= device_ConnectStepChanged;

                    // 100% is reported whenever the device ends up online, even when Connect
                    // returned early because the device was already connected and raised no steps.
                    if (device.IsOnline)
                    {
                        OnProgressIf(100);
                    }
                }

                return result;
            }

            private void OnProgressIf(int percent)
            {
                // Lower percentages are dropped. For example, after 30 and 40 on the first USB
                // attempt, the 20 from the second attempt's daemon stop is ignored.
                if (percent > maxPercent)
                {
                    maxPercent = percent;
                    OnProgress(percent);
                }
            }

            private void device_ConnectStepChanged(object sender, ConnectionStepChangedEventArgs e)
            {
                // Each step has a fixed percent: 20, 30, 40, 60, 70, 80 and 100. ForwardPort and
                // ConnectCommandChannel are not raised by this class. Steps without a case are
                // ignored.
                switch (e.Step)
                {
                    case ConnectionStep.BeginOperateDaemon:
                        OnProgressIf(20);
                        break;
                    case ConnectionStep.StartDaemon:
                        OnProgressIf(30);
                        break;
                    case ConnectionStep.ConnectDaemonCommandChannel:
                        OnProgressIf(40);
                        break;
                    case ConnectionStep.ForwardPort:
                        OnProgressIf(60);
                        break;
                    case ConnectionStep.ConnectCommandChannel:
                        OnProgressIf(70);
                        break;
                    case ConnectionStep.CheckStorageInfo:
                        OnProgressIf(80);
                        break;
                    case ConnectionStep.DeviceConnected:
                        OnProgressIf(100);
                        break;
                }
            }
        }
    }
}
