/*
 * Tracks what can be copied from one connected mobile device, using eight per-type statistics
 * items: contacts, calendar, SMS, call log, apps, photos, music and video. LoadStatisticsInfo
 * starts a background task that asks each item to load its counts, and each item's itemLoaded
 * event is re-raised as itemLoadedFinish with the content kind and total count. On iOS 8 devices,
 * the contacts, SMS, calendar and photo items are gated on the backup encryption flag. When that
 * gate is hit, a password negotiation runs asynchronously, can re-prompt through modal alerts on
 * the main thread, and then loads those four items. Database errors from the music and video items
 * raise a sheet alert that can launch iTunes.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;

using MonoMac.AppKit;
using MonoMac.Foundation;

using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.IOS;
using MobileTrans.UI;

namespace MobileTrans
{
    /// <summary>
    /// Owns one device reference and eight statistics items, which InitStatisticsItem creates once
    /// in the constructor and never replaces, so the St* properties always return the same
    /// instances.
    /// </summary>
    public class TransferItemList : NSObject
    {
        /// <summary>
        /// Signature of queryEncryptionState, so that the encryption query can be started with
        /// BeginInvoke and its result collected with EndInvoke in the completion callback.
        /// </summary>
        delegate int GetEncryptionFlagDelegate();

        /// <summary>
        /// Device whose content is counted; loading methods copy it into a local before starting
        /// work.
        /// </summary>
        ZALRELIN.Device.IMobileDevice _device;
        ContactStatisticsItem _stContact;
        SmsStatisticsItem _stSMS;
        CalllogStatisticsItem _stCalllog;
        AppStatisticsItem _stApp;
        PhotoStatisticsItem _stPhoto;
        MusicStatisticsItem _stMusic;
        VideoStatisticsItem _stVideo;
        CalendarStatisticsItem _stCalendar;

        bool bBreakSMS = false;

        /// <summary>
        /// Holds the alert shown by _st_dbErrored only while it is on screen; it is cleared before
        /// and after each display.
        /// </summary>
        NSAlert alertPassword = null;
        public Transface transUI;

        /// <summary>
        /// The statistics items and their event subscriptions exist before the constructor returns,
        /// so callers can subscribe to itemLoadedFinish and then call LoadStatisticsInfo.
        /// </summary>
        public TransferItemList(ZALRELIN.Device.IMobileDevice mobileDevice, Transface ptransUI)
        {
            bBreakSMS = false;
            _device = mobileDevice;
            transUI = ptransUI;

            InitStatisticsItem();
        }

        /// <summary>
        /// Set when an iOS 8 password negotiation starts and cleared by LoadiPhoneIOS8Data after
        /// its loads finish. While it is set, a repeat LoadStatisticsInfo skips the gated items
        /// instead of starting a second prompt.
        /// </summary>
        bool bEv8CacheDB = false;
        /// <summary>
        /// Raised once per finished item, with TransferItemInfoLoadFinishEventArgs carrying the
        /// content kind and its TotalCount; it may be raised on a background thread.
        /// </summary>
        public event EventHandler itemLoadedFinish;

        public ZALRELIN.Device.IMobileDevice Device
        {
            get{ return _device; }
        }

        // 标识项是否都已经载入完成.
        public bool IsLoaded 
        {
            get
            {
                // True only when every one of the eight items reports loaded; a single pending
                // item, such as music still loading, makes this false.
                if (this._stContact.IsLoaded
                    && this._stCalendar.IsLoaded
                    && this._stSMS.IsLoaded
                    && this._stCalllog.IsLoaded
                    && this._stApp.IsLoaded
                    && this._stPhoto.IsLoaded
                    && this._stMusic.IsLoaded
                    && this._stVideo.IsLoaded
                    )
                    return true;
                return false;
            }
        }

        public ContactStatisticsItem StContact { get { return _stContact; } }
        public CalendarStatisticsItem StCalendar { get { return _stCalendar; } }
        public SmsStatisticsItem StSMS { get { return _stSMS; } }
        public CalllogStatisticsItem StCallLog { get { return _stCalllog; } }
        public AppStatisticsItem StApp { get { return _stApp; } }
        public PhotoStatisticsItem StPhoto { get { return _stPhoto; } }
        public MusicStatisticsItem StMusic { get { return _stMusic; } }
        public VideoStatisticsItem StVideo { get { return _stVideo; } }


        /// <summary>
        /// Requires the contacts item to be loaded, checked for saving and non-empty. For example,
        /// loaded and checked with TotalCount 0 gives false.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool CanCopyContacts
        {
            get
            {
                if (this._stContact.IsLoaded && this._stContact.SaveChecked)
                {
                    return _stContact.TotalCount > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Music and video are the only items whose dbErrored event is handled here; the other six
        /// only report completion.
        /// </summary>
        private void InitStatisticsItem()
        {
            _stContact = new ContactStatisticsItem();
            _stSMS = new SmsStatisticsItem();
            _stCalllog = new CalllogStatisticsItem();
            _stApp = new AppStatisticsItem();
            _stPhoto = new PhotoStatisticsItem();
            _stMusic = new MusicStatisticsItem();
            _stVideo = new VideoStatisticsItem();
            _stCalendar = new CalendarStatisticsItem();

            _stVideo.itemLoaded += VideoItemLoaded;
            _stContact.itemLoaded += ContactItemLoaded;
            _stCalendar.itemLoaded += CalendarItemLoaded;
            _stSMS.itemLoaded += SMSItemLoaded;
            _stCalllog.itemLoaded += CalllogItemLoaded;
            _stApp.itemLoaded += AppItemLoaded;
            _stPhoto.itemLoaded += PhotoItemLoaded;
            _stMusic.itemLoaded += MusicItemLoaded;

            _stMusic.dbErrored += _st_dbErrored;
            _stVideo.dbErrored += _st_dbErrored;

          }


        /// <summary>
        /// Returns at once; nothing happens when there is no device or it is offline. Otherwise the
        /// item loads run in sequence on one task-pool thread, and completion is reported through
        /// itemLoadedFinish.
        /// </summary>
        public void LoadStatisticsInfo(bool forceReload)
        {
            System.Console.WriteLine("Load Statistics Info");

            using (var pool = new NSAutoreleasePool())
            {
                // Copies the field so the task works on the device seen at call time, even if
                // _device is read again later.
                var d = _device;
                if (d != null)
                {
                    if (d.IsOnline)
                    {
                        TaskFactory fac = new TaskFactory();
                        Task task = fac.StartNew(delegate
                            {
                                // Only Apple devices with major OS version 8 take the gated path;
                                // every other device loads all eight items directly.
                                if (d.DeviceInfo.OSPlatform == MobilePlatformID.Apple
                                    && d.DeviceInfo.OSVersionCode.Major == 8)
                                {
                                    IIOSDeviceInfo di = (this._device.DeviceInfo as IIOSDeviceInfo);
                                    // A zero encryption flag without a forced reload loads the
                                    // four gated items now. A non-zero flag or forceReload=true
                                    // sends them through the password negotiation instead, unless
                                    // one is already running.
                                    if (di.EncryiTunesBackupFlag == 0 && !forceReload)
                                    {
                                        this._stContact.LoadStat(d, forceReload);
                                        this._stSMS.LoadStat(d, forceReload);
                                        this._stCalendar.LoadStat(d, forceReload);
                                        this._stPhoto.LoadStat(d, forceReload);
                                    }
                                    else if (!bEv8CacheDB)
                                    {
                                        bEv8CacheDB = true;
                                        PromptPasswordNeededForIOS8(forceReload);
                                    }
                                }
                                else
                                {
                                    this._stContact.LoadStat(d, forceReload);
                                    this._stSMS.LoadStat(d, forceReload);
                                    this._stCalendar.LoadStat(d, forceReload);
                                    this._stPhoto.LoadStat(d, forceReload);
                                }

                                // These four items load in every case, whatever happened to the
                                // gated items above.
                                this._stCalllog.LoadStat(d, forceReload);
                                this._stApp.LoadStat(d, forceReload);
                                this._stMusic.LoadStat(d, forceReload);
                                this._stVideo.LoadStat(d, forceReload);
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Reloads only the music item in the background, under the same null and online checks as
        /// LoadStatisticsInfo.
        /// </summary>
        public void LoadMusicStatisticsInfo(bool forceReload)
        {
            using (var pool = new NSAutoreleasePool())
            {
                var d = _device;
                if (d != null)
                {
                    if (d.IsOnline)
                    {
                        TaskFactory fac = new TaskFactory();
                        Task task = fac.StartNew(
                            delegate
                            {
                                this._stMusic.LoadStat(d, forceReload);
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Builds a localized line from a format string that takes the selection text as {0} and
        /// dest as {1}. The selection text is selected or unselected only when the item is loaded
        /// with a count above zero; otherwise it is the no-content text.
        /// </summary>
        string GetContentStatInfoString(string dest, TransferStatisticsItem st)
        {
            string gtinfoStr = TransfaceUtil.GetStr(22700515);
            string selContent;
            if (st.IsLoaded && st.TotalCount > 0)
            {
                selContent = st.SaveChecked ? TransfaceUtil.GetStr(22700458 /*selected_txt*/) : TransfaceUtil.GetStr(22700461/*unselected_txt*/);
            }
            else
                selContent = TransfaceUtil.GetStr(22700464/*nocontent_txt*/);

            return string.Format(gtinfoStr, selContent, dest);
        }

        /// <summary>
        /// Resets all eight items; this method does not clear bEv8CacheDB.
        /// </summary>
        public void Reset()
        {
            this._stApp.Reset();
            this._stContact.Reset();
            this._stCalendar.Reset();
            this._stSMS.Reset();
            this._stCalllog.Reset();
            this._stPhoto.Reset();
            this._stMusic.Reset();
            this._stVideo.Reset();
        }

        /// <summary>
        /// Maps a TransferContent value to its item's SaveChecked flag; a value not listed leaves
        /// every item unchanged.
        /// </summary>
        public void SetTransferContentChecked(TransferContent content, bool bChecked)
        {
            if (content == TransferContent.Contacts)
            {
                _stContact.SaveChecked = bChecked;
            }
            else if (content == TransferContent.Calendar)
            {
                _stCalendar.SaveChecked = bChecked;
            }
            else if (content == TransferContent.SMS)
            {
                _stSMS.SaveChecked = bChecked;
            }
            else if (content == TransferContent.CallLog)
            {
                _stCalllog.SaveChecked = bChecked;
            }
            else if (content == TransferContent.App)
            {
                _stApp.SaveChecked = bChecked;
            }
            else if (content == TransferContent.Photos)
            {
                _stPhoto.SaveChecked = bChecked;
            }
            else if (content == TransferContent.Music)
            {
                _stMusic.SaveChecked = bChecked;
            }
            else if (content == TransferContent.Video)
            {
                _stVideo.SaveChecked = bChecked;
            }
        }

        /// <summary>
        /// Asks the device's iTunes manager for its encryption state, stores the answer in
        /// EncryiTunesBackupFlag and returns it. Any exception, including a failed cast, gives 0
        /// instead.
        /// </summary>
        int queryEncryptionState()
        {
            try
            {
                // The lock serializes this query with other callers that lock on this instance.
                lock (this)
                {
                    IIOSDeviceInfo di = (this._device.DeviceInfo as IIOSDeviceInfo);
                    int encry = (Device as IiOSManagers).ITunesManager.IsEncryBeforeBackup();
                    di.EncryiTunesBackupFlag = encry;
                    return di.EncryiTunesBackupFlag;
                }
            }
            catch { }
            {
                return 0;
            }
        }

        /// <summary>
        /// Runs the encryption query on a delegate thread and continues in its callback; exceptions
        /// thrown while starting it are swallowed.
        /// </summary>
        void PromptPasswordNeededForIOS8(bool forceReload)
        {
            try
            {
                IIOSDeviceInfo di = (this._device.DeviceInfo as IIOSDeviceInfo);
                GetEncryptionFlagDelegate negoProc = queryEncryptionState;
                // Reached with a zero flag only through forceReload. In that case the query
                // refreshes the flag and the gated items load in the callback without looking at
                // the result.
                if (di.EncryiTunesBackupFlag == 0)
                {
                    negoProc.BeginInvoke(delegate(IAsyncResult ar)
                    {
                        LoadiPhoneIOS8Data(forceReload);
                    }, negoProc);
                }
                else
                {
                    negoProc.BeginInvoke(delegate(IAsyncResult ar)
                    {
                        IAsyncResult i = ar as IAsyncResult;
                        GetEncryptionFlagDelegate proc = i.AsyncState as GetEncryptionFlagDelegate;
                        // EndInvoke returns the value queryEncryptionState produced on its worker
                        // thread.
                        int result = proc.EndInvoke(i);
                        bool promptGoOn = false;

                        NSAlert alertPassword = null;
                        if (result == 0)
                        {
                            promptGoOn = true;
                        }
                        else
                        {
                            // The code -35 selects the mismatch alert, which names the device;
                            // every other non-zero result selects the ask-again alert.
                            if (result == -35)
                            {
                                alertPassword = transUI.CommonAlertWithString(TransferAlertID.PasswordError_DontMatch, _device.DeviceInfo.DisplayName);
                            }
                            else
                            {
                                alertPassword = transUI.CommonAlert(TransferAlertID.PasswordWrong_AskAgain);
                            }

                            // The alert is run modally on the main thread. The callback returns
                            // without setting promptGoOn if the device has gone, is offline, or is
                            // no longer an iOS 8 Apple device.
                            InvokeOnMainThread(delegate
                            {
                                // When this returns early, promptGoOn stays false and the code
                                // below falls through to loading the gated items.
                                if (_device == null || !_device.IsOnline || _device.DeviceInfo.OSPlatform != MobilePlatformID.Apple || _device.DeviceInfo.OSVersionCode.Major != 8)
                                    return;

                                promptGoOn = alertPassword.RunModal() == 1;
                            });

                            // A button result of 1 with the device still online restarts the whole
                            // negotiation recursively. That repeats the query and can prompt
                            // again, and bEv8CacheDB stays set meanwhile.
                            if (promptGoOn && _device != null)
                            {
                                if (_device.IsOnline)
                                {
                                    PromptPasswordNeededForIOS8(forceReload);
                                    return;
                                }
                            }

                            // Any other outcome, whether the alert was dismissed or the device
                            // went offline, still loads the gated items.
                            promptGoOn = true;
                        }
                        if (promptGoOn)
                        {
                            LoadiPhoneIOS8Data(forceReload);
                        }
                    }, negoProc);
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads only the four gated items on a new task and then clears bEv8CacheDB, which allows
        /// a later LoadStatisticsInfo to negotiate again.
        /// </summary>
        void LoadiPhoneIOS8Data(bool forceReload)
        {
            try
            {
                var d = _device;
                Action act = delegate
                {
                    if (d != null)
                    {
                        this._stContact.LoadStat(d, forceReload);
                        this._stSMS.LoadStat(d, forceReload);
                        this._stCalendar.LoadStat(d, forceReload);
                        this._stPhoto.LoadStat(d, forceReload);
                    }
                    // Cleared even when the device is null, so the gate never stays closed after a
                    // negotiation ends.
                    bEv8CacheDB = false;
                };
                TaskFactory fac = new TaskFactory();
                fac.StartNew(act);
            }
            catch { }
        }


          /// <summary>
          /// Handles errors from the music and video items on the main thread, showing at most one
          /// sheet on the connect window. A result of 1 from that sheet launches iTunes.
          /// </summary>
          void _st_dbErrored(object sender, iTunesDBErrorEventArgs e)
        {
            InvokeOnMainThread(() =>
            {
                int ret = 0;

                string devName = e.DestDevice.DeviceInfo.DisplayName;
                int errcode = e.ErrorCode;
                bool showErrForm = e.ShowErrorForm;

                alertPassword = null;
                // All bits of 0x10001 are tested before 0x10002, so a code that matches both masks
                // shows only the first alert.
                if ((errcode & 0x10001) == 0x10001)
                {
                    if (showErrForm)
                    {
                        this.alertPassword = transUI.CommonAlertWithString(TransferAlertID.PasswordError_Backup, devName);
                        ret = (int)this.alertPassword.RunSheetModal(transUI.ConnectWindow);
                    }
                }
                else if ((errcode & 0x10002) == 0x10002)
                {
                    // With ShowErrorForm false, no alert is shown, ret stays 0 and iTunes is not
                    // launched.
                    if (showErrForm)
                    {
                        this.alertPassword = transUI.CommonAlertWithString(TransferAlertID.PasswordNeed_SetBackup, devName);
                        ret = (int)this.alertPassword.RunSheetModal(transUI.ConnectWindow);
                    }
                }

                if (ret == 1)
                {
                    NSWorkspace.SharedWorkspace.LaunchApplication("iTunes");
                }
                alertPassword = null;
            });
        }

        /// <summary>
        /// Each *ItemLoaded handler forwards one item's completion as itemLoadedFinish, reading the
        /// count from the matching St* property; handlers run on whatever thread the item raised
        /// its event from.
        /// </summary>
        private void VideoItemLoaded(object sender, EventArgs e)
        {
            EventArgs Eargs = new TransferItemInfoLoadFinishEventArgs(this, _device, TransferContent.Video, StVideo.TotalCount);
            if (itemLoadedFinish != null)
                itemLoadedFinish(this, Eargs);
        }

        private void ContactItemLoaded(object sender, EventArgs e)
        {
            EventArgs Eargs = new TransferItemInfoLoadFinishEventArgs(this, _device, TransferContent.Contacts, StContact.TotalCount);
            if (itemLoadedFinish != null)
                itemLoadedFinish(this, Eargs);
        }

        private void CalendarItemLoaded(object sender, EventArgs e)
        {
            EventArgs Eargs = new TransferItemInfoLoadFinishEventArgs(this, _device, TransferContent.Calendar, StCalendar.TotalCount);
            if (itemLoadedFinish != null)
                itemLoadedFinish(this, Eargs);
        }

        private void SMSItemLoaded(object sender, EventArgs e)
        {
            EventArgs Eargs = new TransferItemInfoLoadFinishEventArgs(this, _device, TransferContent.SMS, StSMS.TotalCount);
            if (itemLoadedFinish != null)
                itemLoadedFinish(this, Eargs);
        }

        private void CalllogItemLoaded(object sender, EventArgs e)
        {
            EventArgs Eargs = new TransferItemInfoLoadFinishEventArgs(this, _device, TransferContent.CallLog, StCallLog.TotalCount);
            if (itemLoadedFinish != null)
                itemLoadedFinish(this, Eargs);
        }

        private void AppItemLoaded(object sender, EventArgs e)
        {
            EventArgs Eargs = new TransferItemInfoLoadFinishEventArgs(this, _device, TransferContent.App, StApp.TotalCount);
            if (itemLoadedFinish != null)
                itemLoadedFinish(this, Eargs);
        }

        private void PhotoItemLoaded(object sender, EventArgs e)
        {
            EventArgs Eargs = new TransferItemInfoLoadFinishEventArgs(this, _device, TransferContent.Photos, StPhoto.TotalCount);
            if (itemLoadedFinish != null)
                itemLoadedFinish(this, Eargs);
        }

        private void MusicItemLoaded(object sender, EventArgs e)
        {
            EventArgs Eargs = new TransferItemInfoLoadFinishEventArgs(this, _device, TransferContent.Music, StMusic.TotalCount);
            if (itemLoadedFinish != null)
                itemLoadedFinish(this, Eargs);
        }
    }
}
