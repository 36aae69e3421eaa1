/*
 * Presents one folder on this computer, either an iTunes backup or the iTunes library folder, as a
 * mobile device whose managers read files instead of a live connection. Connecting only loads
 * DeviceInfo and marks the device online, and disconnecting closes the music library stream and
 * marks it Located again. Managers for photos, video, contacts, messages, calendar, call logs,
 * files and storage are created on first use and kept for the life of the object, all sharing this
 * device and its BackupDiretoryInfo. The needMusic flag set at construction picks the mode: only
 * in music mode is a MusicManager created and are capabilities narrowed to audio. Restore-mode,
 * shutdown and connection-step events discard their subscribers, and Eject, Shutdown and Reboot
 * return false without acting.
 */
using System;


namespace ZALRELIN.Device.iTunesBackupDevice
{
    class iTunesBackupDevice : IMobileDevice, IDisposable
    {
        #region Constructor

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="info"></param>
        /// <param name="needMusic"></param>
        public iTunesBackupDevice(BackupDiretoryInfo info, bool needMusic = false)
        {
            // The info object is kept as given, and every manager reads it through
            // BackupDiretoryInfo. needMusic is assigned only here, so the mode cannot change after
            // construction.
            this.backupDiretoryInfo = info;
            this.needMusic = needMusic;
        }

        #endregion
        #region IMobileConnection

        /// <summary>
        /// 开始重启操作的时候
        /// </summary>
        public event EventHandler BeginReboot;

        /// <summary>
        /// 结束重启操作的时候
        /// </summary>
        public event EventHandler EndReboot;

        /// <summary>
        /// Raises BeginReboot on the caller's thread. WillReboot forwards here, so hooking
        /// WillReboot to another object's event relays that event to this device's subscribers.
        /// </summary>
        protected void OnBeginReboot(EventArgs e)
        {
            if (this.BeginReboot != null)
            {
                this.BeginReboot(this, e);
            }
        }
        protected void OnEndReboot(EventArgs e)
        {
            if (this.EndReboot != null)
            {
                this.EndReboot(this, e);
            }
        }

        /// <summary>
        /// 准备重启
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void WillReboot(object sender, EventArgs e)
        {
            // The incoming sender is dropped, and this device is passed as the sender instead;
            // RebootFinished does the same for EndReboot.
            this.OnBeginReboot(e);
        }
        /// <summary>
        /// 重启完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RebootFinished(object sender, EventArgs e)
        {
            this.OnEndReboot(e);
        }
        /// <summary>
        /// 判断设备是否已经授权（用于第一次链接设备）
        /// </summary>
        /// <returns>返回true表示授权</returns>
        public bool IsAuth()
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Status starts as Located. Only a Connect whose DeviceInfo load succeeds moves it to
        /// Normal, and DisConnect sets it back to Located.
        /// </summary>
        DeviceConnectionStatus status = DeviceConnectionStatus.Located;

        #region Fields

        private string password;
        private bool isRestoreMode;
        private DeviceInfo deviceInfo;
        private PhotoManager photoManager;  //图片管理器
        private CameraVideoManager videoManager; //视频管理器
        private CallLogManager callLogManager;
        private CalendarManager calendarManager;//日历管理器
        private ContactManager contactManager;  //联系人管理器
        private SMSManager smsManager;          //信息管理器
        private MusicManager musicManager;      //音乐管理器
        private FileManager fileManager;
        private IAsyncTask curTask; //维护的当前的任务
        private StorageSpaceInfos storageSpaceInfos;//空间信息
        private Version version;
        private BackupDiretoryInfo backupDiretoryInfo;

        private bool needMusic;
        #endregion

        #region Properties

        /// <summary>
        /// 备份目录的信息
        /// </summary>
        public BackupDiretoryInfo BackupDiretoryInfo
        {
            get { return this.backupDiretoryInfo; }
        }

        public Version Version
        {
            get
            {
                // The version is read again from the manifest's Lockdown ProductVersion on every
                // access, so a changed manifest is picked up. Without a ProductVersion, the last
                // value read is returned, or "7.0" if none was ever read. ProductVersion needs at
                // least two dot-separated numeric parts, or the Version constructor throws.
                if (this.BackupDiretoryInfo.MainFest != null && this.BackupDiretoryInfo.MainFest.Lockdown != null &&
                        !string.IsNullOrEmpty(this.BackupDiretoryInfo.MainFest.Lockdown.ProductVersion))
                {
                    this.version = new Version(this.BackupDiretoryInfo.MainFest.Lockdown.ProductVersion);
                }
                else if (this.version == null)
                {
                    this.version = new Version("7.0");
                }

                return this.version;
            }
        }

        /// <summary>
        /// 音乐模式，不启用，因为这样性能变慢
        /// </summary>
        public bool IsMusicMode
        {
            get { return this.needMusic; }
        }

        #endregion

        #region Destructor

        /// <summary>
        /// 类析构函数
        /// </summary>
        ~iTunesBackupDevice()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // SuppressFinalize after an explicit Dispose keeps the finalizer from running the same
            // cleanup a second time.
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {

        }

        #endregion

        #region Methods

        public DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            // All steps count as ready only when FilePath is set and the folder exists. An empty
            // path returns None without checking the disk.
            if (!string.IsNullOrEmpty(this.BackupDiretoryInfo.FilePath) && System.IO.Directory.Exists(this.BackupDiretoryInfo.FilePath))
            {
                return DeviceConnectPrepareStatus.All;
            }
            return DeviceConnectPrepareStatus.None;
        }

        /// <summary>
        /// 连接
        /// </summary>
        public bool Connect()
        {
            //当前只需加载设备信息即可
            IAsyncTask task = this.DeviceInfo.Load(null, null);
            // Blocks until DeviceInfo has finished loading. That is the whole connect step; no
            // other manager loads here.
            bool success = task.WaitDone();
            if (success)
            {
                status = DeviceConnectionStatus.Normal;
            }
            task = null;


            // Connected fires even when the load failed, so handlers should check the returned
            // value or IsOnline rather than assume success.
            this.OnConnected(EventArgs.Empty);

            return success;
        }

        /// <summary>
        /// 当设备链接时发生
        /// </summary>
        public event EventHandler Connected;

        private void OnConnected(EventArgs e)
        {
            if (Connected != null)
            {
                Connected(this, e);
            }
        }

        /// <summary>
        /// 异步连接
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncTask BeginConnect(AsyncCallback callback, object state)
        {
            // Connect runs on the AsyncTask, and the task is kept in curTask so CancelConnect can
            // cancel it. The result of Start is not checked, and the task is returned either way.
            AsyncTask task = new AsyncTask(this.ConnectWork, null, callback, state);
            this.curTask = task;
            bool success = task.Start();
            return task;
        }

        /// <summary>
        /// 工作函数
        /// </summary>
        /// <param name="task"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        bool ConnectWork(AsyncTask task, object userState)
        {
            return this.Connect();
        }


        /// <summary>
        /// 结束异步连接
        /// </summary>
        /// <param name="task"></param>
        /// <param name="isCancel"></param>
        public void EndConnect(IAsyncTask task, bool isCancel)
        {
            // With isCancel set, the task is asked to stop; otherwise this waits for the task and
            // drops its result, so callers that need the outcome read IsOnline or Status
            // afterwards.
            if (isCancel)
            {
                task.Cancel();
            }
            else
            {
                bool success = task.WaitDone();
            }
        }

        /// <summary>
        /// 取消连接
        /// </summary>
        public void CancelConnect()
        {
            // The field is copied to a local first, so a change to curTask between the null check
            // and Cancel does not matter.
            IAsyncTask task = this.curTask;
            if (task!=null) task.Cancel();

            // The field is cleared even when nothing was running, so a later cancel does not act
            // on a task that has already been cancelled.
            this.curTask = null;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public bool DisConnect()
        {
            // Closes the library file handle held since the last music load, so the file can be
            // opened again. musicManager exists only in music mode, hence the null check.
            if(this.musicManager!=null) this.musicManager.DisposeStream();
            this.status = DeviceConnectionStatus.Located;
            this.OnDisConnected(EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// 当完成了断开连接时发生
        /// </summary>
        public event EventHandler DisConnected;

        private void OnDisConnected(EventArgs e)
        {
            if (DisConnected != null)
            {
                DisConnected(this, e);
            }
        }


        /// <summary>
        /// 等待设备指定的状态，如正常或进入恢复模式
        /// </summary>
        /// <param name="expectState"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object state)
        {
            // The returned task is already complete, whatever state is expected.
            return new DummyAsyncTask(null, null);//直接完成
        }


       

        /// <summary>
        /// 是否进入恢复模式当需要恢复固件时发生
        /// </summary>
        public event EventHandler EnteredRestoreMode
        { add { } remove { } }


        public event EventHandler LeavedRestoreMode
        { add { } remove { } }

        /// <summary>
        /// 正在关机处理处理函数
        /// </summary>
        public event DeviceShutdowningEventHandler Shutdowning
        { add { } remove { } }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <returns></returns>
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

        /// <summary>
        /// 关机
        /// </summary>
        /// <returns></returns>
        public bool Shutdown()
        {
            return false;
        }

        /// <summary>
        /// 重启
        /// </summary>
        /// <returns></returns>
        public bool Reboot()
        {
            return false;
        }

        /// <summary>
        /// 获取屏幕快照
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Bitmap GetScreenshot()
        {
            return null;

        }

        #endregion

        #region Properties

        /// <summary>
        /// 是否在线
        /// </summary>
        public bool IsOnline
        {
            // The device is online only while status is Normal, that is, after a successful
            // Connect and before DisConnect.
            get { return status == DeviceConnectionStatus.Normal; }
        }

        public bool IsBlockingEvents
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// 判断设备的是否挂在完成，即有挂载点
        /// </summary>
        /// <returns></returns>
        public bool IsStorageExists
        {
            get { return true; }
        }


        /// <summary>
        /// 判断是否恢复模式（无法操作）
        /// </summary>
        public bool IsRestoreMode
        {
            get { return true; }
        }


        /// <summary>
        /// 连接状态
        /// </summary>
        public DeviceConnectionStatus Status
        {
            get { return this.status; }
        }

        /// <summary>
        /// 设备链接类型
        /// </summary>
        public DeviceConnectionMode ConnectionMode
        {
            get { return DeviceConnectionMode.Local; }
        }

        /// <summary>
        /// 链接地址
        /// </summary>
        public string Address
        {
            // The address is the folder path. Values assigned to it are ignored.
            get { return this.BackupDiretoryInfo.FilePath; }
            set {  }//设置iTunesBackup暂时忽略
        }

        /// <summary>
        /// 链接端口
        /// </summary>
        public int Port
        {
            get { return 0; }//由于是省程序，忽略端口
        }

        /// <summary>
        /// 设备的属性信息，如令牌，序列号，连接状态
        /// </summary>
        public IDeviceInfo DeviceInfo
        {
            get
            {
                if (this.deviceInfo == null)
                {
                    // Created on first read with the inverse of needMusic as its second argument.
                    // Because needMusic never changes, every later read returns the same instance,
                    // and Connect uses it too.
                    this.deviceInfo = new DeviceInfo(this ,!this.needMusic);
                }
                return this.deviceInfo;
            }
        }

        /// <summary>
        /// 守护进程接口
        /// </summary>
        public IDaemonManager DaemonManager
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 设备能力接口
        /// </summary>
        public DeviceCapacitabilities Capacitabilities
        {
            get
            {
                // Outside music mode the full capability set is reported; in music mode only Audio
                // is reported, matching the rule that MusicManager is created only in that mode.
                if(!this.IsMusicMode)
                    return DeviceCapacitabilities.Audio | DeviceCapacitabilities.File | DeviceCapacitabilities.Graph | DeviceCapacitabilities.MediaLibrary
                        | DeviceCapacitabilities.Message | DeviceCapacitabilities.Phone | DeviceCapacitabilities.Video;

                else return DeviceCapacitabilities.Audio;
            }
        }

        /// <summary>
        /// 设备能力接口
        /// </summary>
        public IDeviceSettings Settings
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// 设备能力接口
        /// </summary>
        public IDataStatistics Statistics
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// 设备的空间使用信息存取接口
        /// 注：使用本属性前，保证设备信息设置了公共信息属性（DeviceInfoProperty. TotalDiskCapacity|DeviceInfoProperty.TotalDataAvailable|DeviceInfoProperty.TotalDataCapacity)
        /// </summary>
        public IStorageSpaceInfos StorageInfos
        {
            get
            {
                if (this.storageSpaceInfos == null)
                {
                    this.storageSpaceInfos = new StorageSpaceInfos(this);
                }
                return this.storageSpaceInfos;
            }
        }

        /// <summary>
        /// 设备的文件存取相关接口
        /// </summary>
        public IFileManager FileManager
        {
            get
            {
                if (this.fileManager == null)
                {
                    // Created on first read. The FileManager loads plist files by name relative to
                    // BackupDiretoryInfo.FilePath and serializes those reads under its own lock.
                    this.fileManager = new FileManager(this);
                }
                return this.fileManager;
            }
        }

        /// <summary>
        /// 联系人
        /// </summary>
        public IContactManager ContactManager
        {
            get
            {
                if (this.contactManager == null)
                {
                    // The check is repeated inside the lock so that a thread that waited on the
                    // lock does not create a second manager; the SMS, photo, video and call-log
                    // managers below follow the same pattern.
                    lock ("创建iTunes联系人管理器")
                    {
                        if (this.contactManager == null)
                        {
                            this.contactManager = new ContactManager(this);
                        }
                    }
                }
                return this.contactManager;
            }
        }

        /// <summary>
        /// 短信
        /// </summary>
        public ISmsManager SmsManager
        {
            get
            {
                if (this.smsManager == null)
                {
                    lock ("创建iTunes短信管理器")
                    {
                        if (this.smsManager == null)
                        {
                            this.smsManager = new SMSManager(this);
                        }
                    }
                }
                return this.smsManager;
            }
        }




        /// <summary>
        /// 日历
        /// </summary>
        public ICalendarManager CalendarManager
        {
            get
            {
                if (this.calendarManager == null)
                {
                    // The calendar manager is created on first read and reused afterwards.
                    this.calendarManager = new CalendarManager(this);
                }
                return this.calendarManager;
            }
        }


        /// <summary>
        /// 擦除
        /// </summary>
        public IWipeManager WipeManager
        {
            get { return null; }//暂未实现 不支持 
        }

        /// <summary>
        /// 备份恢复与扫描
        /// </summary>
        public IScanManager ScanManager
        {
            get { return null; }//暂未实现 不支持 
        }

        /// <summary>
        /// 图片相关接口
        /// </summary>
        public IPhotoManager PhotoManager
        {
            get
            {
                if (this.photoManager == null)
                {
                    lock ("创建iTunes图片管理器")
                    {
                        if (this.photoManager == null)
                        {
                            this.photoManager = new PhotoManager(this);
                        }
                    }
                }
                return this.photoManager;
            }
        }

        /// <summary>
        /// 音乐
        /// </summary>
        public IMusicManager MusicManager
        {
            get
            {
                if(this.musicManager == null)
                {
                    // Outside music mode this returns null, so callers must check for it. In music
                    // mode the manager is made once and reused, and GetMusicDevice loads it right
                    // after Connect.
                    if (this.needMusic)
                    {
                        lock ("创建iTunes音乐管理器")
                        {
                            if (this.musicManager == null)
                            {
                                this.musicManager = new MusicManager(this);
                            }
                        }
                    }
                }
                return this.musicManager;
            }
        }

        /// <summary>
        /// 视频
        /// </summary>
        public IVideoManager VideoManager
        {
            get
            {
                if (this.videoManager == null)
                {
                    lock ("创建iTunes视频管理器")
                    {
                        if (this.videoManager == null)
                        {
                            // Video is served by the camera-video manager, created once and then
                            // reused.
                            this.videoManager = new CameraVideoManager(this);
                        }
                    }
                }
                return this.videoManager;
            }
        }

        /// <summary>
        /// 应用程序管理
        /// </summary>
        public IAppManager AppManager
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 资源库管理（似乎没有实现，param 格式中未找到）
        /// </summary>
        public IMediaLibManager MediaManager
        {
            get 
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// 来电记录管理
        /// </summary>
        public ICallManager CallManager
        {
            get
            {
                if (this.callLogManager == null)
                {
                    lock ("创建iTunes来电记录管理器")
                    {
                        if (this.callLogManager == null)
                        {

                            // The call-log manager is created once under the same double check,
                            // and every later read returns that instance.
                            this.callLogManager = new CallLogManager(this);
                        }
                    }
                }
                return this.callLogManager;
            }
        }

        /// <summary>
        /// 文件管理
        /// </summary>
        public IFtpManager FtpManager
        {
            get { throw new NotImplementedException(); }
        }
        #endregion

        #region 未实现的事件

        /// <summary>
        /// 当需要开始链接设备时发生
        /// </summary>
        public event EventHandler BeginConnected
        { add { } remove { } }

        /// <summary>
        /// 当需要完成链接设备时发生
        /// </summary>
        public event EventHandler EndConnected
        { add { } remove { } }

        /// <summary>
        /// 当连接步骤发生变化时发生
        /// </summary>
        public event ConnectionStepChangedEventHandler ConnectStepChanged
        { add { } remove { } }
        #endregion
    }
}
