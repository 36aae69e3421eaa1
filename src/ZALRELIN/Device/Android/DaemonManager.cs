/*
 * Manages the companion daemon app on an Android device: finding the local APK, comparing
 * versions, installing and uninstalling it, and starting or stopping it. On the first construction
 * the local APK is located (the app daemon path is preferred over the local daemon path) and its
 * version is read with ApkDecoder. The resulting path and version go into static fields that every
 * instance shares. CheckUpdateDaemon first promotes any previously downloaded package, then
 * compares the device's version with the local one and installs when the device is older, either
 * from the PC or through the phone. A background worker may download a newer package to the temp
 * path, where it waits until the next check. currentTask always holds the task being waited on, so
 * CancelGetVersion can abort it.
 */
using System;
using System.Xml;
using System.Threading;
using System.IO;

using ZALRELIN.Device.Android.Protocols;

using Trace = System.Diagnostics.Trace;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Android
{
    class DaemonManager : IDaemonManager
    {
        /// <summary>
        /// Version name reported by the device. When empty, reading Version queries the device;
        /// UnInstall resets it to force a new query.
        /// </summary>
        private string version;
        /// <summary>
        /// Filled by the daemon query response or after a successful install. It starts at 0, so an
        /// unanswered query makes any local package look newer.
        /// </summary>
        private int versionCode;
        private AndroidDevice device;
        /// <summary>
        /// The task currently being waited on, if any. Every blocking wait clears it afterwards, so
        /// CancelGetVersion only ever cancels live work.
        /// </summary>
        private IAsyncTask currentTask;
        private bool hasRootPower = false;

        /// <summary>
        /// Static and shared by all instances: the path of the local APK that gets installed. While
        /// it is empty, each new manager tries again to resolve it.
        /// </summary>
        private static string daemonFile;
        private static int localDaemonVersionCode;
        private static string localDaemonVersion;
        /// <summary>
        /// Process-wide flag that allows at most one background download attempt, whatever the
        /// number of managers or checks.
        /// </summary>
        private static bool isDaemonUpdated = false;

        /// <summary>
        /// Set by CheckUpdateDaemon from the device version, or from the local version after a
        /// successful install.
        /// </summary>
        private bool supportStreamMode = false;

        public DaemonManager(AndroidDevice device)
        {
            this.device = device;
            // Only runs while no local daemon path has been resolved, so later devices reuse the
            // static version data.
            if (String.IsNullOrEmpty(daemonFile))
            {
                UpdateLocalDaemonVersion();
            }
            // Routes incoming confirmonphone messages to OnRequestRootConfirm for as long as the
            // session dispatches packets.
            device.Session.PacketDispatcher.AddHandler("/msg/body[@ns='confirmonphone']", OnRequestRootConfirm);
        }

        /// <summary>
        /// 获取本地Daemon版本信息
        /// </summary>
        private void UpdateLocalDaemonVersion()
        {
            // 清理旧的Daemon
            CleanupLocalDaemon();

            // The local daemon path is only consulted when no file exists at the app daemon path.
            if (!CheckLocalDaemonVersion(ZalrelinConfig.AppConfig.Drivers.AppDaemonPath))
            {
                CheckLocalDaemonVersion(ZalrelinConfig.AppConfig.Drivers.LocalDaemonPath);
            }
        }

        /// <summary>
        /// 获取客户端程序中Daemon版本号.
        /// 如果不存在,返回-1
        /// </summary>
        private int GetDaemonPKGVersion(string daemonPath)
        {
            // Returns -1 when the file is missing, when decoding fails (falling through to the
            // end), or when ApkDecoder throws. A missing file therefore never compares as newer.
            if (File.Exists(daemonPath))
            {
                try
                {
                    using (ApkDecoder apk = new ApkDecoder(daemonPath))
                    {
                        if (apk.DecodePackage())
                        {
                            return apk.VersionCode;
                        }
                    }
                }
                catch
                {
                    return -1;
                }
            }
            return -1;
        }

        /// <summary>
        /// 清理本地旧的Daemon
        /// </summary>
        private void CleanupLocalDaemon()
        {
            // If the package at LocalDaemonPath is newer than the one at AppDaemonPath, the app
            // copy and any temp download are deleted so the newer local one is picked. For
            // example, local 330 and app 325 deletes both; if both are missing, -1 is not greater
            // than -1 and nothing happens.
            int currentVersion = GetDaemonPKGVersion(ZalrelinConfig.AppConfig.Drivers.LocalDaemonPath);
            int oldVersion = GetDaemonPKGVersion(ZalrelinConfig.AppConfig.Drivers.AppDaemonPath);
            if (currentVersion > oldVersion)
            {
                try
                {
                    // Deletion errors are swallowed so a locked file cannot stop version
                    // resolution.
                    if (File.Exists(ZalrelinConfig.AppConfig.Drivers.AppDaemonPath))
                    {
                        File.Delete(ZalrelinConfig.AppConfig.Drivers.AppDaemonPath);
                    }
                }
                catch
                {
                }

                try
                {
                    if (File.Exists(ZalrelinConfig.AppConfig.Drivers.TempDaemonPath))
                    {
                        File.Delete(ZalrelinConfig.AppConfig.Drivers.TempDaemonPath);
                    }
                }
                catch
                {
                }
            }
        }


        internal bool UnInstallDaemon(bool keepData)
        {
            // The command session is closed before the package is removed.
            device.CloseCommandSession();

            // Blocks for up to 60 seconds; keepData is passed straight to the uninstall helper.
            AppUninstallTask task = AndroidAppHelper.UnInstallApp(device, AndroidConfiger.ANDROID_PACKAGENAME, keepData ,null,null);
            this.currentTask = task;
            bool ret=task.WaitDone(60000);
            this.currentTask = null;
            return ret;
        }

        internal bool InstallDaemon()
        {
            device.OnConnectStepChanged(ConnectionStep.InstallDaemon);
            AppInstallTask task = AndroidAppHelper.InstallApp(device, daemonFile, AppInstallMedia.Pc, true, null, null, null, null);
            this.currentTask = task;
            bool bOk = false;
            // The assignment inside the condition records the wait result. On success versionCode
            // takes the local code. On failure, ErrorCode 3 becomes DeviceNotFoundException and
            // any other code returns false.
            if (bOk = task.WaitDone(60000))
            {
                this.currentTask = null;
                this.versionCode = localDaemonVersionCode;
            }
            else
            {
                this.currentTask = null;
                if (task.ErrorCode == 3)
                {
                    throw new DeviceNotFoundException();
                }
            }
            return bOk;
        }

        /// <summary>
        /// Completion callback for installs started by CheckUpdateDaemon. Only an Ok result copies
        /// the local name and code into this instance and into the device info.
        /// </summary>
        void OnInstallCompleted(object sender, SyncCompletedEventArgs e)
        {
            this.currentTask = null;
            if (e.Result == SyncResult.Ok)
            {
                this.versionCode = localDaemonVersionCode;
                this.version = localDaemonVersion;
                device.DeviceInfo.DaemonVersion = localDaemonVersion;
            }
        }


        /// <summary>
        /// Check Daemon版本
        /// </summary>
        /// <returns></returns>
        static bool CheckLocalDaemonVersion(string daemonPath)
        {
            // daemonFile is set whenever the file exists, even if decoding fails; in that case the
            // previously stored version values stay as they were.
            if (File.Exists(daemonPath))
            {
                using (ApkDecoder apk = new ApkDecoder(daemonPath))
                {
                    if (apk.DecodePackage())
                    {
                        localDaemonVersionCode = apk.VersionCode;
                        localDaemonVersion = apk.VersionName;
                    }
                }
                daemonFile = daemonPath;
                return true;
            }
            return false;
        }


        public bool CheckUpdateDaemon()
        {
            // 更新Daemon包
            UpdateDeamonFile();

            // Reading VersionCode may send a device query that blocks for up to 20 seconds when
            // the version is not yet known.
            int version = this.VersionCode;
            // Example: device code 324 gives false, and 325 or higher gives true.
            supportStreamMode = version >= 325;
            // Installs only when the device's code is below the local package's. An equal or newer
            // device version falls through and returns false, so false does not by itself mean
            // failure.
            if (version < localDaemonVersionCode)
            {
                device.OnConnectStepChanged(ConnectionStep.InstallDaemon);
                Trace.WriteLine(String.Format("CurrentDaemon Version: {0}, found new daemon Version: {1}", version, localDaemonVersionCode));
                // From the PC side a failed install is retried once after an uninstall. For
                // example, install fails, uninstall succeeds, install fails again, numUninstall is
                // already 1, so the loop breaks and returns false.
                if (device.ConnectionMode == DeviceConnectionMode.UsbStorage)
                {
                    int numUninstall = 0;
                    while (true)
                    {
                        this.currentTask = Install(daemonFile, OnInstallCompleted);
                        bool ret = false;
                        if (this.currentTask != null)
                        {
                            ret = this.currentTask.WaitDone();
                            if (ret)
                            {
                                supportStreamMode = (localDaemonVersionCode >= 325);
                                this.currentTask = null;
                                return true;
                            }
                        }
                        if (numUninstall == 0)
                        {
                            numUninstall = 1;
                            if (UnInstall())
                            {
                                continue;
                            }
                        }
                        break;
                    }
                    this.currentTask = null;
                }
                else
                {
                    // IsAllowUnMarketInstall is polled up to three times, and the
                    // AndroidSettingTip step is raised after each false reading. One more check
                    // follows the loop.
                    bool blnUnMarketInstall = false;
                    for (int i = 0; i < 3; i++)
                    {
                        blnUnMarketInstall = device.AppManager.IsAllowUnMarketInstall;
                        if (!blnUnMarketInstall)
                        {
                            device.OnConnectStepChanged(ConnectionStep.AndroidSettingTip);
                        }
                        else
                        {
                            break;
                        }
                    }
                    if (blnUnMarketInstall || device.AppManager.IsAllowUnMarketInstall)
                    {
                        // FileShare.ReadWrite lets the file be opened while other handles to it
                        // are open.
                        using (FileStream stream = new FileStream(daemonFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            AndroidAppItem appItem = (AndroidAppItem)device.AppManager.Applications.Install(
                                stream, Path.GetFileName(daemonFile), AppInstallMedia.Phone, true, OnInstallCompleted, null, out this.currentTask);
                            if (this.currentTask != null)
                            {
                                bool bOk = this.currentTask.WaitDone();
                                if (bOk)
                                {
                                    device.OnConnectStepChanged(ConnectionStep.WaitDaemonStarting);
                                    int startTime = Environment.TickCount;
                                    // Waits up to 30 seconds in 100 ms slices for the app item to
                                    // complete, and stops early on connection cancellation or a
                                    // lost session. The unchecked int subtraction of TickCount
                                    // still gives the elapsed time across wraparound.
                                    while (!device.isConnectionCancelled && Environment.TickCount - startTime < 30000 && !(bOk = appItem.WaitCompleted(100)))
                                    {
                                        if (!device.Session.IsConnected)
                                        {
                                            bOk = false;
                                            break;
                                        }
                                    }
                                    if (bOk)
                                    {
                                        supportStreamMode = (localDaemonVersionCode >= 325);
                                    }
                                }
                                // Returns the install-and-start result. If Install yielded no
                                // task, control falls to the final false.
                                return bOk;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 更新Daemon文件
        /// </summary>
        private void UpdateDeamonFile()
        {
            // 替换之前下载的Daemon文件到本地
            bool replaceDaemon = ReplaceLocalDaemon();
            if (!isDaemonUpdated)
            {
                //只更新一次
                isDaemonUpdated = true;
                // 重新下载最新的Daemon到本地
                bool queue1=ThreadPool.QueueUserWorkItem(
                    new WaitCallback(UpdateDaemonWorker));
            }
        }

        /// <summary>
        /// Runs on a thread pool thread. It fetches the remote version name with a 10 second
        /// timeout and downloads the package when it is newer than localDaemonVersion.
        /// </summary>
        private void UpdateDaemonWorker(object args)
        {
            string strVersion = Common.HttpHelper.Instance.Get(
                ZalrelinConfig.AppConfig.Drivers.DaemonVersionNameURL, 10000);
            if (!String.IsNullOrEmpty(strVersion))
            {
                int ver = 0;
                try
                {
                    // System.Version compares part by part, so 2.10.0 is newer than 2.9.0. The
                    // string fallback would rank them the other way. A null local version throws
                    // here, and String.Compare then ranks null below any string, which triggers a
                    // download.
                    Version source = new Version(localDaemonVersion);
                    Version target = new Version(strVersion);
                    ver = source.CompareTo(target);
                }
                catch (Exception)
                {
                    ver = String.Compare(localDaemonVersion, strVersion);
                }
                if (ver < 0)
                {
                    // 下载新的Daemon包
                    using (System.Net.WebClient wc = new System.Net.WebClient())
                    {
                        try
                        {
                            string tempPath = ZalrelinConfig.AppConfig.Drivers.TempDaemonPath;
                            // The temp directory is created first because DownloadFile does not
                            // create missing directories.
                            DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(tempPath));
                            if (!dirInfo.Exists)
                            {
                                dirInfo.Create();
                            }
                            wc.DownloadFile(ZalrelinConfig.AppConfig.Drivers.DaemonDownloadURL, tempPath);
                            // The flag lives in shared configuration; the next ReplaceLocalDaemon
                            // call reads it to promote the temp file.
                            ZalrelinConfig.AppConfig.Drivers.IsDaemonDownloadOK = true;
                            Trace.WriteLine(String.Format("Download Daemon Ok, Version={0}", strVersion));
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine("UpdateDaemonDB Error : ");
                            Trace.WriteLine(e.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 替换Daemon到本地
        /// </summary>
        /// <returns></returns>
        private bool ReplaceLocalDaemon()
        {
            // Copies the temp download over the app daemon path, deletes the temp file and
            // re-resolves the local version, which runs CleanupLocalDaemon again. Any exception
            // leaves the flag set, so the promotion is retried on the next check.
            if (ZalrelinConfig.AppConfig.Drivers.IsDaemonDownloadOK)
            {
                // 替换Temp目录下下载的daemon文件为本地的Daemon
                if (File.Exists(ZalrelinConfig.AppConfig.Drivers.TempDaemonPath))
                {
                    try
                    {
                        string localAppDrivers = ZalrelinConfig.AppConfig.Drivers.AppDaemonPath;
                        File.Copy(ZalrelinConfig.AppConfig.Drivers.TempDaemonPath, localAppDrivers, true);
                        File.Delete(ZalrelinConfig.AppConfig.Drivers.TempDaemonPath);
                        UpdateLocalDaemonVersion();
                        // 清除下载标志位
                        ZalrelinConfig.AppConfig.Drivers.IsDaemonDownloadOK = false;
                        return true;
                    }
                    catch
                    {
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Cancels whichever blocking operation currently owns currentTask, such as the version
        /// query or an install.
        /// </summary>
        public void CancelGetVersion()
        {
            if (this.currentTask != null)
            {
                this.currentTask.Cancel();
            }
        }

        #region ICore 成员

        public string PackageName
        {
            get { return AndroidConfiger.ANDROID_PACKAGENAME; }
        }

        /// <summary>
        /// The getter reads Version first because the query it may trigger also fills versionCode.
        /// </summary>
        public int VersionCode
        {
            get
            {
                this.version = this.Version;
                return versionCode;
            }
            set
            {
                this.versionCode = value;
            }
        }

        public string Version
        {
            get
            {
                // The device is queried only when no version name is cached. If the wait times out
                // after 20 seconds, both fields keep their old values and the next read queries
                // again.
                if (String.IsNullOrEmpty(version))
                {
                    IQPacket packet = new IQPacket(IQPacketType.get, new IQQuery("daemon"));
                    IQResponseEventHandler rspEvent = new IQResponseEventHandler(DaemonManager_OnRequestDaemonRspEvent);
                    this.currentTask = device.Session.SendIQPacket(packet, rspEvent, false);
                    this.currentTask.WaitDone(20000);
                    this.currentTask = null;
                }
                return version;
            }
            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Probes for the package by launching its stopDaemon component. Only NotExist yields
        /// false, and an exception during the probe is treated as present.
        /// </summary>
        public bool Exists
        {
            get
            {
                try
                {
                    return AdbHelper.StartUp(device, AndroidConfiger.ANDROID_PACKAGENAME + "/.stopDaemon", device.DeviceInfo.PSN ) != StartUpResult.NotExist;
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// With no path given, the app daemon path is used if that file exists, otherwise the local
        /// daemon path. A missing file yields a DummyAsyncTask created with false rather than null.
        /// </summary>
        public IAsyncTask Install(string daemonPath, SyncCompletedHandler completed)
        {
            if (String.IsNullOrEmpty(daemonPath))
            {
                string localAppDrivers = ZalrelinConfig.AppConfig.Drivers.AppDaemonPath;
                if (File.Exists(localAppDrivers))
                {
                    daemonPath = localAppDrivers;
                }
                else
                {
                    daemonPath = ZalrelinConfig.AppConfig.Drivers.LocalDaemonPath;
                }
            }
            if (!File.Exists(daemonPath))
            {
                return new DummyAsyncTask(false, completed, null);
            }
            else
            {
                device.CloseCommandSession();
                Trace.WriteLine("Install daemon...");
                return AndroidAppHelper.InstallApp(device, daemonPath, AppInstallMedia.Pc, true, completed, null, null, null);
            }
        }

        public bool UnInstallOldDaemon()
        {
            Trace.WriteLine("Uninstall oldDaemon...");
            string resultStr;
            bool bOk = AdbHelper.UnInstall(device, AndroidConfiger.ANDROID_OLD_PACKAGENAME, device.DeviceInfo.PSN, false, out resultStr);
            return bOk;
        }

        /// <summary>
        /// On success the cached version is cleared so the next Version read asks the device again.
        /// </summary>
        public bool UnInstall()
        {
            device.CloseCommandSession();
            Trace.WriteLine("uninstall daemon...");
            string resultStr;
            bool bOk = AdbHelper.UnInstall(device, AndroidConfiger.ANDROID_PACKAGENAME, device.DeviceInfo.PSN, false, out resultStr);
            if (bOk)
            {
                version = string.Empty;
            }
            return bOk;
        }

        public bool StopAllAdb()
        {
            AdbHelper.KillAllAdbs();
            return true;
        }

        public string[] GetAdbDevices()
        {
            return AdbHelper.GetAdbDevices();
        }

        public string Execute(string cmd, string param)
        {
            // A null or empty param sends cmd alone; otherwise the two are joined by one space.
            return AdbHelper.Execute(this.device, string.IsNullOrEmpty(param) ? cmd : cmd + " " + param, String.Empty);
        }

        public bool Start()
        {
            // Start and Stop each launch a component through AdbHelper and count only
            // StartUpResult.Ok as success.
            return AdbHelper.StartUp(device, AndroidConfiger.ANDROID_DAEMONNAME, device.DeviceInfo.PSN) == StartUpResult.Ok;
        }

        public bool Stop()
        {
            return AdbHelper.StartUp(device, AndroidConfiger.ANDROID_PACKAGENAME + "/.stopDaemon", device.DeviceInfo.PSN) == StartUpResult.Ok;
        }

        #endregion

        public bool HasRootPower
        {
            get { return hasRootPower; }
            internal set { hasRootPower = value; }
        }

        public bool SupportStreamMode
        {
            get { return this.supportStreamMode; }
        }
        public event EventHandler DaemonRequestRootPowerHandler;

        private void OnRequestDaemonRootPower(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                DaemonRootPowerResponse response = e.GetResponse<DaemonRootPowerResponse>();
                // Any nonzero myroot value in the response counts as having root power.
                hasRootPower = response.deviceinfo.myroot != 0;
            }
        }

        /// <summary>
        /// Parses the pushed message body and raises DaemonRequestRootPowerHandler, with null event
        /// args, only for the requestpower confirm type.
        /// </summary>
        private void OnRequestRootConfirm(object sender, XmlElement packet)
        {
            if (packet == null)
                return;

            MsgResponsePacket p = new MsgResponsePacket(packet, typeof(RootRequestConfirmMsgBody));
            RootRequestConfirmMsgBody body = p.Body as RootRequestConfirmMsgBody;
            if (body != null && body.item != null)
            {
                RootRequestConfirmType type = body.item.type;
                if (type == RootRequestConfirmType.requestpower)
                {
                    if (this.DaemonRequestRootPowerHandler != null)
                    {
                        this.DaemonRequestRootPowerHandler(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Daemon请求版本响应原型
        /// <code>
        /// <daemon versionname="2.6.2" versioncode="263" lastsetings="4,2,1,1,1,0"/>
        /// </code>
        /// </summary>
        void DaemonManager_OnRequestDaemonRspEvent(object sender, IQResponseEventArgs e)
        {
            // Only successful responses update the fields; error or timeout states leave the
            // cached values unchanged.
            if (e.State == IQResponseType.response)
            {
                DaemonPacket response = e.GetResponse<DaemonPacket>();
                this.version = response.daemon.versionname;
                this.versionCode = response.daemon.versioncode;
            }
        }
    }
}
