/*
 * Drives the restore screen. It loads the backups or iTunes playlists of the chosen
 * BackupFileType, turns them into NSDictionary rows for restoreDelegate, and makes the selected
 * row's device the active Device. Entry points such as ActionWorkModeChange, restoreModeChanged
 * and btnAddFilePath_Click call GetBackupFiles. GetBackupFiles fetches on a background delegate,
 * and the results come back through GetFilesCallBack or GetiTunesPlayListCallBack. The row ID
 * stored under kRestoreDataItemID is a position in allRestoreListItems, so restoreListChanged,
 * tsMenuDelete_Click and PlayListItemCheckEvent rely on that list matching the last array sent to
 * the delegate. For music, itunesMusics maps each track to whether it is chosen and is pushed to
 * BackupDiretoryManager.SetTransferMusics after each change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Remoting;
using System.Threading;
using System.Timers;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Timer = System.Timers.Timer;
using Syromex.GARNOVO;
using System.Diagnostics;
using ZALRELIN.Device.Backup.Archive;
using ZALRELIN.Configuration;
using ZALRELIN.Device.iTunesBackupDevice;
using ZALRELIN.Device;
using ZalrelinCommon = global::ZALRELIN.Common;
using MobileTrans.UI;

namespace MobileTrans
{
    /// <summary>
    /// 恢复控制类
    /// </summary>
    public partial class RestoreControl : NSObject, IConnectControl
    {
        #region -- Declaration --
        private string title;
        private IMobileDevice device;
        /// <summary>
        /// Starts on Info, and most paths that pick a new device set it back to Info.
        /// </summary>
        private ConnectionPageType currentPage = ConnectionPageType.Info;
        /// <summary>
        /// Chooses which source GetBackupFiles reads. Async callbacks compare against it so they
        /// can drop results fetched for a type the user has since left.
        /// </summary>
        private BackupFileType fileType;
        /// <summary>
        /// Set when a RestoreListItem row is selected and cleared by restoreModeChanged.
        /// IsEncryption and the BB10 decrypt calls read it.
        /// </summary>
        private IBackupFileInfo backupFileInfo;
        /// <summary>
        /// Written by GetiTunesPlayList on a worker thread and read by ConstructPlayList once that
        /// work completes.
        /// </summary>
        private MusicDevice musicDevice;
        private IRestoreDelegate restoreDelegate;
        /// <summary>
        /// Holds the last fetched backup array; the worker delegates in AsyncGetFiles and
        /// SyncLoadCompletedHandler assign it.
        /// </summary>
        private IBackupFileInfo[] backs;
        /// <summary>
        /// The pending BB10 decrypt. OnCompletedHandler clears it, and CancelBB10BackupDecrypt
        /// cancels it if it is still set.
        /// </summary>
        private IAsyncTask task;
        /// <summary>
        /// Row IDs handed to the delegate are indexes into this list, so it must be rebuilt
        /// whenever a new row array is sent.
        /// </summary>
        private List<IListItem> allRestoreListItems = new List<IListItem>();
        /// <summary>
        /// Maps each iTunes track to true when it is chosen for transfer; the whole map is passed
        /// to BackupDiretoryManager.SetTransferMusics.
        /// </summary>
        private Dictionary<MusicDetail, bool> itunesMusics = new Dictionary<MusicDetail, bool>();
        private iCloudManager iCloudBackupManager = new iCloudManager();
        #endregion

        #region  -- Constructor   --
        /// <summary>
        /// 初始化类
        /// </summary>
        public RestoreControl()
        {
        }
        #endregion

        /// <summary>
        /// These attributes keep the property out of the designer's property grid and out of
        /// designer serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ConnectionPageType CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        #region -- Interface Methods --

        /// <summary>
        /// 设备消息
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IMobileDevice Device
        {
            get
            {
                return device;
            }
            set
            {
                // The old device is unhooked first so its Connected and DisConnected events stop
                // reaching this object after the swap.
                if (device != null)
                {
                    device.Connected -= OnConnected;
                    device.DisConnected -= OnDisconnected;
                }

                device = value;

                if (device != null)
                {
                    device.Connected += OnConnected;
                    device.DisConnected += OnDisconnected;
                }

                if (device != null)
                {
                    // Each non-null device assigned here is asked to connect at once. Assigning
                    // the same device again subscribes its handlers a second time, because the old
                    // one was just unhooked.
                    device.Connect();
                }

                // Raised on every assignment, including null, so listeners also learn when the
                // device is cleared.
                OnDeviceChange(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Forwards the device's disconnect to DeviceDisConnected, with this control as the sender
        /// instead of the device.
        /// </summary>
        private void OnDisconnected(object sender, EventArgs e)
        {
            if (DeviceDisConnected != null)
            {
                DeviceDisConnected(this, e);
            }
        }

        private void OnConnected(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 设备改变事件
        /// </summary>
        public event EventHandler DeviceChanged;
        /// <summary>
        /// 设备加载完毕事件
        /// </summary>
        public event EventHandler DeviceLoaded;
        /// <summary>
        /// 设备断开事件
        /// </summary>
        public event EventHandler DeviceDisConnected;

        public event EventHandler<ChangeDeviceEventArgs> ChangeDeviceEvent;
        public event EventHandler DeviceStateLoaded;

        public void SwitchToAnotherDevice(IMobileDevice skipDevice1, IMobileDevice skipDevice2)
        {
        }

        public IRestoreDelegate RestoreDelegate
        {
            get { return restoreDelegate; }
            set { restoreDelegate = value; }
        }

        /// <summary>
        /// The autorelease pool releases Objective-C objects made during the delegate call when the
        /// using block ends. An online device gets a music statistics reload; a missing or offline
        /// device gets its statistics reset.
        /// </summary>
        public void LoadPlistInfo(bool forceReload)
        {
            using (NSAutoreleasePool pool = new NSAutoreleasePool())
            {
                if (device != null && device.IsOnline)
                {
                    ReloadMusicStatisticsInformation(forceReload);
                }
                else
                {
                    ResetStatisticsInformation();
                }
            }
        }

        /// <summary>
        /// Raises DeviceStateLoaded with this control as the sender when it has subscribers.
        /// </summary>
        private void OnDeviceStateLoad(EventArgs e)
        {
            if (DeviceStateLoaded != null)
            {
                DeviceStateLoaded(this, e);
            }
        }

        private void OnDeviceChange(EventArgs e)
        {
            if (DeviceChanged != null)
            {
                DeviceChanged(this, e);
            }
        }

        /// <summary>
        /// Reports the encryption state of the selected backup. Only BlackBerry and iTunesBackup
        /// report anything. In both branches the first argument stays the fixed Encrypted key and
        /// only the second one varies.
        /// </summary>
        private void CollectResotreFileEncryption(bool IsEncryption)
        {
            String name = String.Empty;

            switch (fileType)
            {
                case BackupFileType.BlackBerry:
                    {
                        if (IsEncryption)
                        {
                            name = "RestoreBlackberryEncrypted";
                        }
                        else
                        {
                            name = "RestoreBlackberryNotEncrypted";
                        }
                        ProductClient.CommIncreaseDataCollect("RestoreBlackberryEncrypted", name);
                        break;
                    }
                case BackupFileType.iTunesBackup:
                    {
                        if (IsEncryption)
                        {
                            name = "RestoreiTunesEncrypted";
                        }
                        else
                        {
                            name = "RestoreiTunesNotEncrypted";
                        }
                        ProductClient.CommIncreaseDataCollect("RestoreiTunesEncrypted", name);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Called when the user picks a row. A null selection clears the device and resets the
        /// statistics.
        /// </summary>
        public void restoreListChanged(NSDictionary seleteDic)
        {
            Console.WriteLine("restoreListChanged");
            if (seleteDic == null)
            {
                Device = null;
                ResetStatisticsInformation();
                return;
            }

            NSString IDKey = new NSString("kRestoreDataItemID");
            // The ID is the decimal string GetFilesCallBack or ConstructPlayList wrote, e.g. "2"
            // selects allRestoreListItems[2].
            int index = int.Parse(seleteDic.ObjectForKey(IDKey).ToString());

            clvRestoreList_SelectItem(index);

        }

        /// <summary>
        /// Loads the device for an iCloud backup folder. When no device comes back, the control is
        /// cleared exactly as for an empty selection.
        /// </summary>
        public void ChangeiCloudBackup(string backupPath, iCloudDeviceInfo info, bool forceLoad) 
        {
            IMobileDevice iCloudDevice = iCloudBackupManager.FetchDeviceByPath(backupPath, info, forceLoad);

            if (iCloudDevice == null)
            {
                Device = null;
                ResetStatisticsInformation();
                return;
            }

            // Assigning through the Device property connects the device and raises DeviceChanged
            // before the statistics reload.
            Device = iCloudDevice;
            ReloadStatisticsInformation();
            CurrentPage = ConnectionPageType.Info;
        }

        /// <summary>
        /// Starts decrypting the selected BB10 backup. A supplied secret key takes priority over
        /// the password. Only the password overload also gets callBack, which reports the password
        /// as valid.
        /// </summary>
        public void SendBlackBerry10KeyWithAccount(string account, string password, string orSecrectKey)
        {
            IBBBackupFileInfo blackBerry10BackupFileInfo = backupFileInfo as IBBBackupFileInfo;
            if (orSecrectKey != null)
            {
                // The task is kept so CancelBB10BackupDecrypt can stop it. Either overload ends in
                // OnCompletedHandler.
                task = ZALRELIN.Device.BlackBerry10.BB10BackupManager.Instance.StartDecrypt(blackBerry10BackupFileInfo, orSecrectKey, OnCompletedHandler, this);
            }
            else
            {
                task = ZALRELIN.Device.BlackBerry10.BB10BackupManager.Instance.StartDecrypt(password, blackBerry10BackupFileInfo, callBack, OnCompletedHandler, this);
            }
            CurrentPage = ConnectionPageType.Info;
        }

        /// <summary>
        /// Clears the device and resets the statistics even when no decrypt is pending.
        /// </summary>
        public void CancelBB10BackupDecrypt()
        {
            if (task != null)
            {
                task.Cancel();
            }
            Device = null;
            ResetStatisticsInformation();
        }

        /// <summary>
        /// Reports an accepted password with error code 0 and no key, ahead of the final completion
        /// report.
        /// </summary>
        public void callBack(object sender, EventArgs e)
        {
            BB10PasswordValidOrBackupDecryptFinished(0, true, string.Empty);
        }

        public void OnCompletedHandler(object sender, SyncCompletedEventArgs e)
        {
            string key = string.Empty;
            // Cleared first so a later cancel does not target a task that has already finished.
            task = null;
            if (e.Result == SyncResult.Completed)
            {
                // Only decrypt results carry a secret key. For other completion args the key stays
                // empty.
                if (e is DecryptCompletedEventArgs)
                {
                    key = (e as DecryptCompletedEventArgs).SecretKey;
                }
                // After a completed decrypt the statistics reload is forced so the decrypted
                // content is read again.
                ReloadStatisticsInformation(true);
                CurrentPage = ConnectionPageType.Info;
            }
            else if (e.Result == SyncResult.Cancelled)
            {
            }

            // Reached for every result, including cancellation. The delegate always gets the error
            // code with pwIsValid false, plus the key, which is empty unless a decrypt completed.
            BB10PasswordValidOrBackupDecryptFinished(e.ErrorCode, false, key);
        }
        #endregion

        #region -- Public Methods --
        /// <summary>
        /// 显示加密弹出信息
        /// </summary>
        private void ShowBackupFileEncryptedAlert(BackupFileType type)
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.ShowBackupFileEncryptedAlert(this, type);
            }
        }
        /// <summary>
        /// 显示iTunes开启了的提示信息
        /// </summary>
        private void ShowiTunesOpenedAlert()
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.ShowiTunesOpenedAlert(this);
            }
        }
        /// <summary>
        /// 更新恢复列表数据
        /// </summary>
        private void UpdateRestoreData(NSArray restoreData)
        {
            // restoreData holds one NSDictionary per row keyed by kRestoreDataItemTitle,
            // kRestoreDataItemBackupTime, kRestoreDataItemID and, for backups,
            // kRestoreDataItemBackupPath.
            if (restoreDelegate != null)
            {
                restoreDelegate.UpdateRestoreData(this, restoreData);
            }
        }
        /// <summary>
        /// 重新载入统计信息
        /// </summary>
        private void ReloadStatisticsInformation()
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.ReloadStatisticsInformation(this);
            }
        }

        /// <summary>
        /// The overload with forceReload is reached from OnCompletedHandler with true after a
        /// decrypt.
        /// </summary>
        private void ReloadStatisticsInformation(bool forceReload)
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.ReloadStatisticsInformation(this, forceReload);
            }
        }
        /// <summary>
        /// 重置统计信息
        /// </summary>
        private void ResetStatisticsInformation()
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.ResetStatisticsInformation(this);
            }
        }
        /// <summary>
        /// 重新载入统计信息
        /// </summary>
        private void ReloadMusicStatisticsInformation(bool forceReload)
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.ReloadMusicStatisticsInformation(this, forceReload);
            }
        }

        /// <summary>
        /// Asks the UI for BB10 credentials, passing the backup's BlackBerryId and DevicePin.
        /// SendBlackBerry10KeyWithAccount is the public entry that starts decryption with them.
        /// </summary>
        private void GetBlackBerryPasswordWithAccount(string account, string Password)
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.GetBlackBerryPasswordWithAccount(this, account, Password);
            }
        }

        private void BB10PasswordValidOrBackupDecryptFinished(int errorCode, bool pwIsValid, string key)
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.BB10PasswordValidOrBackupDecryptFinished(this, errorCode, pwIsValid, key);
            }
        }
        /// <summary>
        /// 选择恢复列表的时候处理
        /// </summary>
        private void clvRestoreList_SelectItem(int index)
        {
            if (allRestoreListItems.Count > index)
            {
                IListItem item = allRestoreListItems[index];
                if (item != null)
                {
                    Device = item.Device;
                    CurrentPage = ConnectionPageType.Info;
                    // Only backup rows replace backupFileInfo. Playlist rows leave the previous
                    // value in place.
                    if (allRestoreListItems[index] is RestoreListItem)
                    {
                        backupFileInfo = (allRestoreListItems[index] as RestoreListItem).BackupFileInfo;
                    }
                    IBBBackupFileInfo blackBerry10BackupFileInfo = backupFileInfo as IBBBackupFileInfo;
                    // For these two types the rows come from GetFilesCallBack, so backupFileInfo
                    // was just set from a RestoreListItem.
                    if (fileType == BackupFileType.BlackBerry || fileType == BackupFileType.iTunesBackup)
                    {
                        if (backupFileInfo.IsEncryption)
                        {
                            //弹出说明
                            ShowBackupFileEncryptedAlert(fileType);
                            // An encrypted backup is not loaded. The device set a few lines above
                            // is dropped again after the alert.
                            Device = null;
                            ResetStatisticsInformation();
                            CollectResotreFileEncryption(true);
                        }
                        else
                        {
                            CollectResotreFileEncryption(false);
                            // A BlackBerry backup that is not a BB10 packet, or one already
                            // decompressed, loads directly. Otherwise the user is asked for the
                            // BB10 password first.
                            if (fileType == BackupFileType.BlackBerry && blackBerry10BackupFileInfo != null)
                            {
                                if (!blackBerry10BackupFileInfo.IsBB10Packet)
                                {
                                    ReloadStatisticsInformation();
                                }
                                else if (blackBerry10BackupFileInfo.Decompressed)
                                {
                                    ReloadStatisticsInformation();
                                }
                                else
                                {
                                    GetBlackBerryPasswordWithAccount(blackBerry10BackupFileInfo.BlackBerryId, blackBerry10BackupFileInfo.DevicePin);
                                }
                            }
                            else
                            {
                                ReloadStatisticsInformation();
                            }
                        }
                    }
                    else
                    {
                        ReloadStatisticsInformation();
                    }
                }
                else
                {
                    return;
                }

            }
        }

        /// <summary>
        /// 收集有没有备份文件的统计数据
        /// </summary>
        /// <param name="count"></param>
        private void CollectHasBackupFile(int count)
        {
            String value = string.Empty;
            String name = string.Empty;
            switch (fileType)
            {
                case BackupFileType.BlackBerry:
                    {
                        name = "RestoreBlackberryBackup";
                        if (count > 0)
                        {
                            value = "RestoreBlackberryAndBackup";
                        }
                        else
                        {
                            value = "RestoreBlackberryButNotBackup";
                        }
                        break;
                    }
                case BackupFileType.iTunesBackup:
                    {
                        name = "RestoreiTunesBackup";
                        if (count > 0)
                        {
                            value = "RestoreiTunesAndBackup";
                        }
                        else
                        {
                            value = "RestoreiTunesButNotBackup";
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(value))
            {
                ProductClient.CommIncreaseDataCollect(name, value);
            }
        }

        /// <summary>
        /// Refreshes the restore list for the current fileType. The list is sent to the delegate
        /// later, from a completion callback, or at once when empty.
        /// </summary>
        private void GetBackupFiles()
        {
            try
            {
                switch (fileType)
                {
                    case BackupFileType.SyroMex:
                    case BackupFileType.BlackBerry:
                    case BackupFileType.iTunesBackup:
                        AsyncGetFiles();
                        break;
                    case BackupFileType.iTunesMusic:
                        {

                            // Clears the music selection so a new playlist load starts from
                            // nothing chosen.
                            itunesMusics.Clear();
                            // While iTunes is running the playlists are not read. The user gets an
                            // alert and an empty list instead.
                            if (IsiTunesOpen())
                            {
                                ShowiTunesOpenedAlert();
                                UpdateRestoreData(new NSArray());
                            }
                            else
                            {
                                WaitCallback callBack = new WaitCallback(GetiTunesPlayList);
                                // BeginInvoke runs GetiTunesPlayList on a thread-pool thread, and
                                // GetiTunesPlayListCallBack runs when it returns.
                                callBack.BeginInvoke(null, new AsyncCallback(GetiTunesPlayListCallBack), null);
                            }
                        }
                        break;
                    case BackupFileType.iCloud:
                        // iCloud shows an empty list here; ChangeiCloudBackup is the path that
                        // assigns an iCloud device.
                        UpdateRestoreData(new NSArray());
                        break;
                    default:
                        break;
                }
            }
            finally
            {
            }
        }

        //异步获取文件
        private void AsyncGetFiles()
        {
            // The same list is captured by the worker delegate and also passed as async state, so
            // GetFilesCallBack reads exactly what the worker filled.
            List<IBackupFileInfo> files = new List<IBackupFileInfo>();

            // Get Files            
            Action<BackupFileType> start = delegate(BackupFileType p)
            {
                switch (p)
                {
                    case BackupFileType.SyroMex:
                        backs = BackupFileManager.GetFiles();
                        break;
                    case BackupFileType.iTunesBackup:
                        backs = BackupDiretoryManager.GetAllBackupDiretoryInfo();
                        // Reports whether the iTunes backup directory held any backups, using the
                        // fetched count.
                        CollectHasBackupFile(backs.Length);
                        break;
                    default:
                        break;
                }

                if (backs != null)
                {
                    files.AddRange(backs);
                }
            };

            // The type is captured here and travels as the state's Key, so the callback can tell
            // if the user switched types meanwhile.
            BackupFileType t = fileType;
            if (t == BackupFileType.BlackBerry)
            {
                // BlackBerry packets load inside BB10BackupManager, and SyncLoadCompletedHandler
                // continues once they are ready.
                ZALRELIN.Device.BlackBerry10.BB10BackupManager.Instance.GetBackupPackets(SyncLoadCompletedHandler, null);
            }
            else
            {
                start.BeginInvoke(t, GetFilesCallBack, new KeyValuePair<BackupFileType, List<IBackupFileInfo>>(t, files));
            }

        }

        /// <summary>
        /// Runs after the BB10 packets finish loading. It reads BackupFileArray on a worker and
        /// joins the same GetFilesCallBack path as the other types.
        /// </summary>
        public void SyncLoadCompletedHandler(object sender, SyncCompletedEventArgs e)
        {
            List<IBackupFileInfo> files = new List<IBackupFileInfo>();

            Action<BackupFileType> start = delegate(BackupFileType p)
            {
                backs = ZALRELIN.Device.BlackBerry10.BB10BackupManager.Instance.BackupFileArray;
                if (backs != null)
                {
                    files.AddRange(backs);
                }
            };

            BackupFileType t = fileType;
            start.BeginInvoke(t, GetFilesCallBack, new KeyValuePair<BackupFileType, List<IBackupFileInfo>>(t, files));
        }

        /// <summary>
        /// Runs on the worker's completion thread. It rebuilds allRestoreListItems and the row
        /// array together so row IDs equal list positions.
        /// </summary>
        private void GetFilesCallBack(IAsyncResult result)
        {
            var state = (KeyValuePair<BackupFileType, List<IBackupFileInfo>>)result.AsyncState;

            var files = state.Value;


            // A string literal is interned, so every call locks the same object and two rebuilds
            // cannot interleave.
            lock ("Update Files")
            {
                // Results fetched for a type the user has already left are dropped without
                // touching the list.
                if (FileType == state.Key)
                {
                    // Remove all
                    allRestoreListItems.RemoveRange(0, allRestoreListItems.Count);

                    List<RestoreListItem> list = new List<RestoreListItem>();
                    if (files != null)
                    {
                        // Create data                        
                        foreach (var file in files)
                        {
                            // iTunes backups with a null or empty Name get no row.
                            if (fileType == BackupFileType.iTunesBackup)
                            {
                                if (file.Name == null || file.Name == string.Empty)
                                {
                                    continue;
                                }
                            }
                            RestoreListItem item = new RestoreListItem(file, fileType);
                            list.Add(item);
                        }

                        // Sorting by DateTimeComparer happens before IDs are assigned, so IDs
                        // follow the sorted order.
                        list.Sort(new DateTimeComparer());

                        NSMutableArray array = new NSMutableArray();

                        int i = 0;
                        foreach (var item in list)
                        {
                            allRestoreListItems.Add(item);
                            // Row ID i is the item's position. Three sorted backups get IDs "0",
                            // "1" and "2", matching allRestoreListItems[0..2].
                            array.Add(NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(item.backupName), new NSString(item.backupTime), new NSString(i.ToString()), new NSString(item.BackupFileInfo.FilePath) },
                                                                          new NSObject[] { NSString.FromObject("kRestoreDataItemTitle"), NSString.FromObject("kRestoreDataItemBackupTime"),
                                                                              NSString.FromObject("kRestoreDataItemID"), NSString.FromObject("kRestoreDataItemBackupPath")}));
                            i++;
                        }

                        UpdateRestoreData(array);
                    }
                    else
                    {
                        UpdateRestoreData(new NSMutableArray());
                    }
                }
            }


        }

        /// <summary>
        /// For iTunes music
        /// </summary>
        private void ConstructPlayList()
        {


            Device = musicDevice.Device;
            currentPage = ConnectionPageType.Info;
            ReloadStatisticsInformation();
            itunesMusics.Clear();
            allRestoreListItems.RemoveRange(0, allRestoreListItems.Count);
            NSMutableArray array = new NSMutableArray();
            if (musicDevice.PlayLists != null && musicDevice.PlayLists.Length > 0)
            {
                for (int i = 0; i < musicDevice.PlayLists.Length; i++)
                {
                    // Only the first playlist gets true for the third argument. Its row shows
                    // allSize instead of a track count.
                    IOSPlayListItem item = new IOSPlayListItem(musicDevice.Device, musicDevice.PlayLists[i], i == 0);
                    allRestoreListItems.Add(item);
                    string count = item.PlaylistInfo.MusicCount.ToString();
                    if (item.IsAll)
                    {
                        count = item.allSize;
                    }
                    // The count or size goes under kRestoreDataItemBackupTime, the key the row
                    // layout shares with backup rows.
                    array.Add(NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(item.playListName), new NSString(count), new NSString(i.ToString()) },
                                                              new NSObject[] { NSString.FromObject("kRestoreDataItemTitle"), NSString.FromObject("kRestoreDataItemBackupTime"),
                                       NSString.FromObject("kRestoreDataItemID") }));
                }

                UpdateRestoreData(array);

                // Every track of the first playlist starts selected, and the map is pushed right
                // away so the transfer set matches.
                foreach (MusicDetail item in musicDevice.PlayLists[0].Musics)
                {
                    itunesMusics.Add(item, true);
                }
                BackupDiretoryManager.SetTransferMusics(itunesMusics);
            }
            else
            {
                // With no playlists, a single placeholder "All" row with ID -1 and no tracks is
                // added on the main thread.
                BeginInvokeOnMainThread(delegate(){
                    IOSPlayListItem item = new IOSPlayListItem(musicDevice.Device, new PlayListInfo(-1, "All", new MusicDetail[0]), true);
                    allRestoreListItems.Add(item);
                    array.Add(NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString("All"), new NSString("0"), new NSString("0") },
                                                              new NSObject[] { NSString.FromObject("kRestoreDataItemTitle"), NSString.FromObject("kRestoreDataItemBackupTime"),
                                       NSString.FromObject("kRestoreDataItemID") }));
                    UpdateRestoreData(array);
                });
            }

            clvRestoreList_SelectItem(0);
        }

        //异步获取PlayList完成后
        private void GetiTunesPlayListCallBack(IAsyncResult ar)
        {
            if (this.FileType == BackupFileType.iTunesMusic)
            {
                this.ConstructPlayList();
            }
        }

        /// <summary>
        /// 异步获得iTunes music文件
        /// </summary>
        /// <param name="obj"></param>
        private void GetiTunesPlayList(object obj)
        {
            musicDevice = BackupDiretoryManager.GetMusicDevice();
        }

        private void SelectedPlaylistItemWillChange()
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.SelectedPlaylistItemWillChange(this);
            }
        }

        /// <summary>
        /// count and size are the totals of the tracks currently marked true in itunesMusics.
        /// </summary>
        private void SelectedPlaylistItemDidChange(int count, long size)
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.SelectedPlaylistItemDidChange(this, count, size);
            }
        }

        private void MusicStateWillReset()
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.MusicStateWillReset(this);
            }
        }

        private void MusicStateDidReset()
        {
            if (restoreDelegate != null)
            {
                restoreDelegate.MusicStateDidReset(this);
            }
        }

        /// <summary>
        /// Recomputes the music selection from the full set of checked rows. It expects
        /// allRestoreListItems to hold only IOSPlayListItem entries, as ConstructPlayList builds
        /// it.
        /// </summary>
        public void PlayListItemCheckEvent(NSArray selects)
        {
            int count = 0;
            long size = 0;
            SelectedPlaylistItemWillChange();

            // Unchecks every playlist and marks every track false, so rows that were unchecked
            // lose their tracks.
            foreach (IOSPlayListItem playListItem in allRestoreListItems)
            {

                playListItem.ResetCheck(false);
                foreach (MusicDetail detail in playListItem.PlaylistInfo.Musics)
                {
                    itunesMusics[detail] = false;
                }
            }

            for (int i = 0; i < selects.Count; i++)
            {
                NSString IDKey = new NSString("kRestoreDataItemID");
                // Each element of selects is a row dictionary, and its kRestoreDataItemID value is
                // the playlist's list index.
                NSDictionary seleteDic = new NSDictionary(selects.ValueAt((uint)i));
                int index = int.Parse(seleteDic.ObjectForKey(IDKey).ToString());
                IOSPlayListItem playList = allRestoreListItems[index] as IOSPlayListItem;
                // The playlist is marked checked before ResetMusicState runs, so later rows treat
                // it as a checked playlist when looking for duplicates.
                playList.ResetCheck(true);
                MusicStateWillReset();
                if (playList != null)
                {
                    ResetMusicState(playList, true);
                }
                MusicStateDidReset();
            }


            // Totals the selected tracks. For example, two chosen tracks of Size 3 and 5 give
            // count 2 and size 8.
            foreach (KeyValuePair<MusicDetail, bool> item in itunesMusics)
            {
                if (item.Value == true)
                {
                    count++;
                    size += item.Key.Size;
                }
            }

            SelectedPlaylistItemDidChange(count, size);

            BackupDiretoryManager.SetTransferMusics(itunesMusics);
            // Passes false so the music statistics reload is not forced.
            LoadPlistInfo(false);
        }

        /// <summary>
        /// Applies isSelected to the tracks of one playlist. The All playlist sets every track in
        /// the map at once.
        /// </summary>
        private void ResetMusicState(IOSPlayListItem playlist, bool isSelected)
        {

            if (playlist.IsAll)
            {
                // The values go into a new dictionary, because changing a Dictionary's values
                // while enumerating it invalidates the enumerator.
                Dictionary<MusicDetail, bool> tempItunesMusics = new Dictionary<MusicDetail, bool>();
                foreach (KeyValuePair<MusicDetail, bool> iTunesItem in itunesMusics)
                {
                    tempItunesMusics.Add(iTunesItem.Key, isSelected);
                }
                itunesMusics.Clear();
                itunesMusics = tempItunesMusics;
            }
            else
            {

                // A track is changed only if no other checked playlist holds a track with the same
                // ID.
                foreach (MusicDetail item in playlist.PlaylistInfo.Musics)
                {
                    //检查是否有重复音乐
                    bool isTheSame = false;

                    foreach (IOSPlayListItem otherPlaylist in allRestoreListItems)
                    {
                        // The playlist itself and row 0 are skipped in the duplicate search.
                        if (otherPlaylist == playlist || otherPlaylist == allRestoreListItems[0])
                        {
                            continue;
                        }
                        //只检查被选中的列表
                        if (!otherPlaylist.IsPlayListChecked)
                        {
                            continue;
                        }
                        foreach (MusicDetail detail in otherPlaylist.PlaylistInfo.Musics)
                        {
                            if (detail.ID == item.ID)
                            {
                                isTheSame = true;
                                break;
                            }
                        }

                        if (isTheSame)
                        {
                            break;
                        }
                    }

                    if (!isTheSame)
                    {
                        // The indexer adds the track if the map lacks it, so every track of the
                        // playlist ends up in the map.
                        itunesMusics[item] = isSelected;
                    }

                }
            }
        }

        /// <summary>
        /// Deletes a backup through its row dictionary. The row is selected first, which makes its
        /// device active and runs the usual encryption checks.
        /// </summary>
        public void tsMenuDelete_Click(NSDictionary deleteFile)
        {
            Console.WriteLine("tsMenuDelete_Click");
            if (deleteFile == null)
            {
                return;
            }
            NSString IDKey = new NSString("kRestoreDataItemID");
            int index = int.Parse(deleteFile.ObjectForKey(IDKey).ToString());
            clvRestoreList_SelectItem(index);
            // Rows that are not RestoreListItem entries are left in place and nothing is deleted.
            RestoreListItem item = allRestoreListItems[index] as RestoreListItem;
            if (item != null)
            {
                // The backup is deleted through IBackupFileInfo.Delete before its row is removed.
                item.BackupFileInfo.Delete();
                allRestoreListItems.RemoveAt(index);
                ProductClient.CommIncreaseDataCollect("RightMouseButton", "DeleteRestoreFile");

                NSMutableArray array = new NSMutableArray();

                // IDs are renumbered from 0, so later rows shift down. Deleting ID 1 of "0", "1"
                // and "2" turns the old row 2 into "1".
                int i = 0;
                foreach (RestoreListItem backupfile in allRestoreListItems)
                {
                    array.Add(NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(backupfile.backupName), new NSString(backupfile.backupTime), new NSString(i.ToString()), new NSString(backupfile.BackupFileInfo.FilePath) },
                                                                                  new NSObject[] { NSString.FromObject("kRestoreDataItemTitle"), NSString.FromObject("kRestoreDataItemBackupTime"),
                                                                                  NSString.FromObject("kRestoreDataItemID"), NSString.FromObject("kRestoreDataItemBackupPath")}));
                    i++;
                }
                UpdateRestoreData(array);
            }
        }

        /// <summary>
        /// Saves the path as the BlackBerry backup location, then reloads the list for whatever
        /// type is current.
        /// </summary>
        public void btnAddFilePath_Click(string path)
        {
            ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath = path;
            GetBackupFiles();
        }

        /// <summary>
        /// A null or empty path counts as accessible. Only a non-empty path is checked for write
        /// access.
        /// </summary>
        public bool CheckDiretoryAccess(string path)
        {
            bool result = true;
            if (!String.IsNullOrEmpty(path))
            {
                if (!TransferUtils.CheckDiretoryCanWrite(path))
                {
                    result = false;

                }
            }
            return result;
        }

        public BackupFileType FileType
        {
            get { return fileType; }
            // Setting FileType fetches nothing by itself; restoreModeChanged sets it and then
            // reloads.
            set { fileType = value; }
        }

        public bool IsEncryption
        {
            get
            {
                // False when no backup is selected.
                return backupFileInfo != null && backupFileInfo.IsEncryption;
            }
        }

        /// <summary>
        /// Reports which restore type was opened and from where. For example, iTunesMusic from home
        /// sends ("HomeSelect", "Click_iTunesMusic"). iCloud and other types leave the value empty,
        /// so nothing is sent.
        /// </summary>
        public void CollectResotreType(bool IsFromHome)
        {
            String value = String.Empty;
            switch (fileType)
            {
                case BackupFileType.BlackBerry:
                    {
                        if (IsFromHome)
                        {
                            value = "Click_BlackberryRestore";
                        }
                        else
                        {
                            value = "Use_BlackberryRestore";
                        }
                        break;
                    }
                case BackupFileType.iTunesBackup:
                    {
                        if (IsFromHome)
                        {
                            value = "Click_iTunesFileRestore";
                        }
                        else
                        {
                            value = "Use_iTunesFileRestore";
                        }
                        break;
                    }
                case BackupFileType.iTunesMusic:
                    {
                        if (IsFromHome)
                        {
                            value = "Click_iTunesMusic";
                        }
                        else
                        {
                            value = "Use_iTunesMusic";
                        }
                        break;
                    }
                case BackupFileType.iCloud:
                    {
                        break;
                    }
                case BackupFileType.SyroMex:
                    {
                        if (IsFromHome)
                        {
                            value = "Click_MobileTransRestore";
                        }
                        else
                        {
                            value = "Use_MobileTransRestore";
                        }
                        break;
                    }
                default:
                    break;
            }

            String name = String.Empty;
            if (!String.IsNullOrEmpty(value))
            {
                if (IsFromHome)
                {
                    name = "HomeSelect";
                }
                else
                {
                    name = "RestoreUse";
                }
                ProductClient.CommIncreaseDataCollect(name, value);
            }

        }

        /// <summary>
        /// Only a switch into RESTORE mode reloads the list and reports a home selection.
        /// </summary>
        public void ActionWorkModeChange(TransMode mode)
        {
            if (mode != TransMode.RESTORE)
            {
                return;
            }

            GetBackupFiles();
            CollectResotreType(true);

        }

        /// <summary>
        /// Choosing the current type again does nothing. Otherwise the old device is disconnected
        /// and cleared before the new type loads.
        /// </summary>
        public void restoreModeChanged(BackupFileType newType)
        {
            if (newType != fileType)
            {
                if (device != null)
                {
                    device.DisConnect();
                }
                // The setter unhooks the old device's events and raises DeviceChanged with no
                // device.
                Device = null;
                backupFileInfo = null;
                ReloadStatisticsInformation();
                // fileType is updated before GetBackupFiles, so callbacks from earlier fetches no
                // longer match and are dropped.
                FileType = newType;
                // With iTunes running the music list stays empty, and no restore type is reported.
                if (newType == BackupFileType.iTunesMusic && IsiTunesOpen())
                {
                    ShowiTunesOpenedAlert();
                    UpdateRestoreData(new NSArray());
                }
                else
                {
                    GetBackupFiles();
                    CollectResotreType(false);
                }

            }

        }

        /// <summary>
        /// Returns true when at least one process named "iTunes" is running.
        /// </summary>
        private bool IsiTunesOpen()
        {
            bool isOpen = false;
            Process[] itunes = Process.GetProcessesByName("iTunes");
            if (itunes != null)
            {
                if (itunes.Length > 0)
                {
                    isOpen = true;
                }
            }
            return isOpen;
        }
        #endregion
    }
}
