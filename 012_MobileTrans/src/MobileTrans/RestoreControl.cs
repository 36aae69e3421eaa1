/*
 * Lists restore sources of one BackupFileType, tracks the device behind the selected row, and
 * reports every change to an IRestoreDelegate. A mode change or refresh starts a search on a
 * thread-pool thread through delegate BeginInvoke. The completion callback rebuilds ListUISource
 * and sends the UI one NSDictionary row per item, carrying an indexPath string. Selection,
 * deletion and playlist checks later come back carrying that indexPath, so positions in
 * ListUISource must match the numbers given to the UI. In iTunesMusic mode the rows are playlists
 * instead of backups, and _transferMusics records which tracks are picked; after each change it is
 * handed to BackupDiretoryManager.SetTransferMusics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using Phone.Mac.PackHelper;
using Phone.Mac.Voice;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Transface.FreeMove.Model;
using ZALRELIN.BackupDevice.BackupFileManagers;
using ZALRELIN.BackupDevice.Events;
using ZALRELIN.BackupDevice.Restorer;
using ZALRELIN.Channel;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Archive;
using ZALRELIN.Device.BlackBerryBackupDevice.Archive;
using ZALRELIN.Device.iTunesBackupDevice;
using ZALRELIN.UI;
using ZALRELIN.ZalrelinHelper;
using ZALRELIN.iCloud2Android;
using ZALRELIN.Management;
using AssemblyLoader;
using MobileTrans.UI;

namespace MobileTrans
{
    public class RestoreControl : NSObject, IConnectionPage
	{
		#region data

		private string _title;
		private IMobileDevice _iphoneDevice;

		/// <summary>
		/// Chooses which source btnRefresh_Click searches and which analytics labels are sent;
		/// stale search results are checked against it.
		/// </summary>
		private BackupFileType _backupFileType = BackupFileType.SyroMex;
		/// <summary>
		/// Set only by OneBackupItemSelected from a RestoreListItem and cleared on a mode change;
		/// IsEncryption reads it.
		/// </summary>
		private IBackupFileInfo _backupfile;
		/// <summary>
		/// Filled by GetMusicDevice on a worker thread and read afterwards by LoadContent.
		/// </summary>
		private MusicDevice musicBackupDevice;

		/// <summary>
		/// All UI notifications pass through this; the wrapper methods skip the call when it is
		/// null.
		/// </summary>
		private IRestoreDelegate _restoreDelegate;
		private EventHandler _deviceChangedEvent;
		private EventHandler _deviceLoadedEvent;
		private EventHandler _deviceDisConnectedEvent;
		private EventHandler<ChangeDeviceEventArgs> _changeDeviceEvent;
		private EventHandler _deviceStateLoadedEvent;

		private ConnectionPageType currentPage = ConnectionPageType.Info;

        /// <summary>
        /// Each row sent to the UI carries its position here as indexPath;
        /// SearchBackupFilesComplete, LoadContent and tsMenuDelete_Click rebuild it.
        /// </summary>
        private List<IDeviceHolder> ListUISource = new List<IDeviceHolder>();

        /// <summary>
        /// Maps each known track to whether it will be transferred.
        /// </summary>
        private Dictionary<MusicDetail, bool> _transferMusics = new Dictionary<MusicDetail, bool>();

		private iCloudManager iCloudMgr = new iCloudManager();
		#endregion property

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConnectionPageType CurrentPage
        {   get { return currentPage; }
            set {  currentPage = value;  }
        }

        /// <summary>
        /// 标题.
        /// </summary>
        /// <value>The title.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// 连接的设备.
        /// </summary>
        /// <value>The Device.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMobileDevice Device
        {
            get { return _iphoneDevice; }
            // Detaches both handlers from the old device before swapping, so the old device can no
            // longer raise DeviceDisConnected here. It then attaches them to the new device, asks
            // it to connect and ignores the result. DeviceChanged is raised on every assignment,
            // including null or the same device.
            set
            {
                //Subscribes　to Disconnect
                if (_iphoneDevice != null)
                {
                    _iphoneDevice.Connected -= SubscribeConnected;
					_iphoneDevice.DisConnected-=Disconnected;
                }
         
                _iphoneDevice = value;

                //Subscribes　to Disconnect
                if (_iphoneDevice != null)
                {
                    _iphoneDevice.Connected += SubscribeConnected;
					_iphoneDevice.DisConnected+=Disconnected;
                    // 发起连接
                    bool result = _iphoneDevice.Connect();
                }

                OnDeviceChanged(EventArgs.Empty);
            }
        }

		/// <summary>
		/// Each event stores subscribers in its own private delegate field; the raise helpers copy
		/// that field to a local before invoking.
		/// </summary>
		public event EventHandler DeviceChanged
		{
			add { _deviceChangedEvent += value; }
			remove { _deviceChangedEvent -= value; }
		}

		public event EventHandler DeviceLoaded
		{
			add { _deviceLoadedEvent	+= value; }
			remove { _deviceLoadedEvent	-= value; }
		}

		public event EventHandler DeviceDisConnected
		{
			add { _deviceDisConnectedEvent	+= value; }
			remove { _deviceDisConnectedEvent	-= value; }
		}

		public event EventHandler<ChangeDeviceEventArgs> ChangeDeviceEvent
		{
			add { _changeDeviceEvent += value; }
			remove { _changeDeviceEvent -= value; }
		}

		public event EventHandler DeviceStateLoaded
		{
			add { _deviceStateLoadedEvent += value; }
			remove { _deviceStateLoadedEvent -= value; }
		}

		/// <summary>
		/// Gets or sets the restore delegate.
		/// </summary>
		/// <value>
		/// The restore delegate.
		/// </value>
		public IRestoreDelegate RestoreDelegate
		{
			get { return _restoreDelegate; }
			set { _restoreDelegate = value; }
		}

		public BackupFileType FileType
		{
			get { return _backupFileType; }
			set { _backupFileType = value; }
		}

		/// <summary>
		/// False while no backup file is selected.
		/// </summary>
		public bool IsEncryption
		{
			get { return _backupfile != null ? _backupfile.IsEncryption : false; }
		}

		/// <summary>
		/// Passes the device's DisConnected on as DeviceDisConnected, with this page as sender.
		/// </summary>
		private void Disconnected(object sender, EventArgs e)
		{
			 EventHandler handler = _deviceDisConnectedEvent;
			 if (handler != null)
			 {
				 handler(this, e);
			 }
		}

		/// <summary>
		/// Empty; it gives the Device setter a concrete handler to attach and detach.
		/// </summary>
		private void SubscribeConnected(Object obj, EventArgs arg)
		{
		}
        
        public void SwitchToAnotherDevice(IMobileDevice skipDevice1, IMobileDevice skipDevice2) { }

		/// <summary>
		/// Loads the PlistInfo.
		/// </summary>
		public void LoadPlistInfo(bool forceReload)
		{
			// The pool releases Cocoa objects created during the delegate call when the block
			// ends.
			using (new NSAutoreleasePool())
			{
				// Reading the field once means the online check and the chosen call both see the
				// same device, even if Device is reassigned meanwhile.
				var temp = _iphoneDevice;
				if (temp != null && temp.IsOnline)
					ShowDeviceState(forceReload);
				else
					ResetStatisticsInformation();
			}
		}

		private void LoadStates(EventArgs e)
		{
			EventHandler handler = _deviceStateLoadedEvent;
			if (handler != null)
			{
				handler(this, e);
			}
		}

        private void OnDeviceChanged(EventArgs e)
        {
            EventHandler handler = _deviceChangedEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

		/// <summary>
		/// Sends one analytics pair for BlackBerry or iTunesBackup and nothing for other types. For
		/// example, BlackBerry with isOk true sends (Step21, Step21), and with false sends (Step21,
		/// Step22). OneBackupItemSelected passes true when the backup is encrypted.
		/// </summary>
		private void CollectEncryptionData(bool isOk)
		{
			string eventValue = string.Empty;
			if (_backupFileType == BackupFileType.BlackBerry)
			{
				if (isOk)
				{
					eventValue = L.UpgradeDataRestoreStep21;
				}
				else {
					eventValue = L.UpgradeDataRestoreStep22;
				}
				Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(L.UpgradeDataRestoreStep21, eventValue);
			}
			if (_backupFileType == BackupFileType.iTunesBackup)
			{
				if (isOk)
				{
					eventValue = L.UpgradeDataRestoreStep31;
				}
				else {
					eventValue = L.UpgradeDataRestoreStep32;
				}
				Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(L.UpgradeDataRestoreStep31, eventValue);
			}	
		}
        /// <summary>
        /// A null dictionary means the selection was cleared, so the device is dropped and the
        /// statistics are reset. Otherwise the value under "indexPath" is parsed as an int, which
        /// throws if it is not numeric.
        /// </summary>
        public void restoreListChanged(NSDictionary seleteDic)
        {
			Console.WriteLine(@"------------restoreListChanged瑙﹀彂---------");
				if (seleteDic == null)
				{
					Device = null;
					ResetStatisticsInformation();

					return;
				}
				NSString nsKey = (NSString)"indexPath";
				int iSelecedIndex = int.Parse(seleteDic.ObjectForKey(nsKey).ToString());
				OneBackupItemSelected(iSelecedIndex);
        }
		/// <summary>
		/// Asks iCloudMgr for a device built from the backup path; a null result clears the device
		/// and statistics instead.
		/// </summary>
		public void ChangeiCloudBackup(string backupPath, iCloudDeviceInfo info, bool forceLoad)
		{
			IMobileDevice temp = iCloudMgr.FetchDeviceByPath(backupPath, info, forceLoad);
			if (temp == null)
			{
				Device = null;
				ResetStatisticsInformation();
				return;
			}
			Device = temp;
			SelectedPathChanged();

			CurrentPage = ConnectionPageType.Info;
		}

		/// <summary>
		/// These wrappers forward to RestoreDelegate only when one is set, passing this page as
		/// sender.
		/// </summary>
		private void AlertBackupEncrypt(BackupFileType type)
		{
			if (RestoreDelegate != null)
				RestoreDelegate.ShowBackupFileEncryptedAlert(this, type);
		}

		private void AlertItunesOpened()
		{
			if (RestoreDelegate != null)
				RestoreDelegate.ShowiTunesOpenedAlert(this);
		}

		private void UpdateRestoreData(NSArray restoreListData)
		{
			if (_restoreDelegate != null)
				_restoreDelegate.UpdateRestoreData(this, restoreListData);
		}

		private void SelectedPathChanged()
		{
			if (RestoreDelegate != null)
				RestoreDelegate.ReloadStatisticsInformation(this);
		}

		private void ResetStatisticsInformation()
		{
			if (RestoreDelegate != null)
				RestoreDelegate.ResetStatisticsInformation(this);
		}

		private void ShowDeviceState(bool forceLoad)
		{
			if (RestoreDelegate != null)
				RestoreDelegate.ReloadMusicStatisticsInformation(this, forceLoad);
		}

		/// <summary>
		/// An index at or beyond the list length is ignored. Otherwise the row's device becomes
		/// Device, statistics reload and the page returns to Info.
		/// </summary>
		private void OneBackupItemSelected(int index)
		{
			if (ListUISource.Count > index)
			{
				var item = ListUISource[index];
				if (item != null)
				{
					Device = item.Device;
					SelectedPathChanged();

					CurrentPage = ConnectionPageType.Info;

                    // Only backup rows carry file info; playlist rows leave _backupfile unchanged.
                    if (ListUISource[index] is RestoreListItem)
                    {
                        _backupfile = (ListUISource[index] as RestoreListItem).BackupFileInfo;
                    }

						// An encrypted BlackBerry or iTunesBackup backup raises an alert and is
						// deselected again, so its device is not left active.
						if (_backupFileType == BackupFileType.BlackBerry || _backupFileType == BackupFileType.iTunesBackup)
						{
							if (_backupfile.IsEncryption)
							{
								AlertBackupEncrypt(_backupFileType);
								Device = null;
								ResetStatisticsInformation();

								CollectEncryptionData(true);

							}
							else
							{
								CollectEncryptionData(false);
							}
						}
				}
			}
		}

		/// <summary>
		/// Reports whether a search found any files. For example, iTunesBackup with count 3 sends
		/// (CustomEvent_7_2, Step33), and with count 0 it sends Step34. Other types leave strEvent
		/// empty, so nothing is sent.
		/// </summary>
		private void CollectItemCountLoscomData(int count)
		{
			string strEvent = string.Empty;
			string strLabel = string.Empty;
			switch (_backupFileType)
			{
				case BackupFileType.BlackBerry:
					{
						strEvent = L.CustomEvent_6_2;
						if (count > 0)
							strLabel = L.UpgradeDataRestoreStep23;
						else
							strLabel = L.UpgradeDataRestoreStep24;
						break;
					}
				case BackupFileType.iTunesBackup:
					{
						strEvent = L.CustomEvent_7_2;
						if (count > 0)
							strLabel = L.UpgradeDataRestoreStep33;
						else
							strLabel = L.UpgradeDataRestoreStep34;
					}
					break;
					default:
					break;
			}	
	
			if (!string.IsNullOrEmpty(strEvent) && !string.IsNullOrEmpty(strLabel))
			{
				Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(strEvent, strLabel);
			}
		}

        /// <summary>
        /// The three file-backup types share SearchAppBackupFile. iCloud only clears the list here,
        /// since its rows come through ChangeiCloudBackup.
        /// </summary>
        private void btnRefresh_Click()
        {
			try
			{
				switch (_backupFileType)
				{
					case BackupFileType.SyroMex:
						SearchAppBackupFile(_backupFileType);
						break;
					case BackupFileType.BlackBerry:
						SearchAppBackupFile(_backupFileType);
						break;
					case BackupFileType.iTunesBackup:
						SearchAppBackupFile(_backupFileType);
						break;
					case BackupFileType.iTunesMusic:
						// Drops the old track picks before the music device is reloaded.
						_transferMusics.Clear();
						// While the process is running, the list is emptied and an alert is shown
						// instead of loading.
						if (CheckItunesOpend())
						{
							AlertItunesOpened(); UpdateRestoreData(new NSArray());
						}
						else
						{
							// GetMusicDevice runs on a thread-pool thread; LoadBackupFileComplete
							// runs after it, also off the main thread.
							WaitCallback callback = new WaitCallback(GetMusicDevice);
							IAsyncResult ia = callback.BeginInvoke(null, new AsyncCallback(LoadBackupFileComplete), null);
						}
						break;
					case BackupFileType.iCloud:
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
        /// <summary>
        /// Runs the file search for one type on a thread-pool thread and collects the results into
        /// backupFilesList.
        /// </summary>
        private void SearchAppBackupFile(BackupFileType type)
		{
            List<IBackupFileInfo> backupFilesList = new List<IBackupFileInfo>();
            Action<BackupFileType> searchFiles = delegate(BackupFileType fileType)
				{
					IBackupFileInfo[] files = null;
					switch (fileType)
					{
						case BackupFileType.SyroMex:
							files = BackupFileManager.GetFiles();
							break;
						case BackupFileType.BlackBerry:
							files = BBBakcupManager.GetFiles();
							CollectItemCountLoscomData(files.Length);
							break;
						case BackupFileType.iTunesBackup:
							files = BackupDiretoryManager.GetAllBackupDiretoryInfo();
							CollectItemCountLoscomData(files.Length);
							break;
						default:
							break;
					}
					
					if (files != null)
					{
						backupFilesList.AddRange(files);
					}
				};
			// The type and the list travel together as AsyncState, so the callback knows which
			// search the results belong to.
			IAsyncResult ia = searchFiles.BeginInvoke(type, new AsyncCallback(SearchBackupFilesComplete), new KeyValuePair<BackupFileType, List<IBackupFileInfo>>(type, backupFilesList));
		}

        /// <summary>
        /// Runs on the worker thread when a search finishes. Results are dropped if FileType
        /// changed in the meantime; for example, a BlackBerry search that finishes after a switch
        /// to SyroMex leaves the list untouched.
        /// </summary>
        private void SearchBackupFilesComplete(IAsyncResult ia)
        {
            KeyValuePair<BackupFileType, List<IBackupFileInfo>> statePair = (KeyValuePair<BackupFileType, List<IBackupFileInfo>>)ia.AsyncState;
            List<IBackupFileInfo> backupFiles = statePair.Value;

            // Makes completion callbacks that rebuild ListUISource run one at a time.
            lock (@"_backupFilesList")
            {
                if (FileType == statePair.Key)
                {

                    ListUISource.RemoveRange(0, ListUISource.Count);
                    List<RestoreListItem> side_restoreItems = new List<RestoreListItem>();
                    if (backupFiles != null)
                    {
                        foreach (var backupFile in backupFiles)
                        {
                            // iTunesBackup entries with a null or empty Name get no row.
                            if (_backupFileType == BackupFileType.iTunesBackup
                                && (backupFile.Name == null || backupFile.Name == string.Empty))
                                continue;
                            RestoreListItem item = new RestoreListItem(backupFile, _backupFileType);
                            side_restoreItems.Add(item);
                        }
                        // Sorting happens before indices are handed out, so after sorting the
                        // third item is both ListUISource[2] and the row with indexPath "2".
                        side_restoreItems.Sort(new BackupDateComparer());
                        NSMutableArray listData = new NSMutableArray();
                        int restoreIndex = 0;
                        foreach (RestoreListItem item in side_restoreItems)
                        {
                            ListUISource.Add(item);
                            // The values and keys arrays pair up by position: name, time, index
                            // and file path.
                            NSObject[] values = new NSObject[] { item.backupName, item.backupTime, restoreIndex.ToString(), item.BackupFileInfo.FilePath };
                            NSObject[] keys = new NSObject[] { RestoreListItem.BackupTypeTitle, RestoreListItem.BackupTimeTitle, L.indexPath, RestoreListItem.BackupFilePath };
                            listData.Add(NSDictionary.FromObjectsAndKeys(values, keys));
                            restoreIndex++;
                        }
                        UpdateRestoreData(listData);
                    }
                    else
                    {
                        UpdateRestoreData(new NSMutableArray());

                    }
                }
            }
        }
        
		/// <summary>
		/// Content is built only if the user is still in iTunesMusic mode when the device has
		/// loaded.
		/// </summary>
		private void LoadBackupFileComplete(IAsyncResult ia)
		{
			if (FileType == BackupFileType.iTunesMusic)
				LoadContent();
		}
	    
		private void GetMusicDevice(object target)
        {
			musicBackupDevice = BackupDiretoryManager.GetMusicDevice();
        }

		/// <summary>
		/// Requires musicBackupDevice to have been set by GetMusicDevice. It switches Device to the
		/// music device, clears the track picks and rebuilds the rows: one per playlist with name,
		/// track count and index. The first row is the IsAll row and shows allSize instead of a
		/// count. It ends by selecting row 0.
		/// </summary>
		private void LoadContent()
		{
            Device = musicBackupDevice.Device;
			CurrentPage = ConnectionPageType.Info;
			SelectedPathChanged();
			
			_transferMusics.Clear();

            ListUISource.RemoveRange(0, ListUISource.Count);

			NSMutableArray listData = new NSMutableArray();

            if (musicBackupDevice.PlayLists != null
                && musicBackupDevice.PlayLists.Length > 0)
            {
                for (int i = 0; i < musicBackupDevice.PlayLists.Length; i++)
                {
                    // i == 0 makes the first playlist the IsAll row, which
                    // CheckMusicTransfersInPlaylist treats as every track.
                    var item = new IOSPlayListItem(musicBackupDevice.Device, musicBackupDevice.PlayLists[i], i == 0);
                    ListUISource.Add(item);

                    string strCount;
                    strCount = item.PlaylistInfo.MusicCount.ToString();
                    if (item.IsAll)
                        strCount = item.allSize;

                    NSObject[] values = new NSObject[] { item.playListName, strCount, i.ToString() };
                    NSObject[] keys = new NSObject[] { RestoreListItem.BackupTypeTitle, RestoreListItem.BackupTimeTitle, L.indexPath};

                    listData.Add(NSDictionary.FromObjectsAndKeys(values, keys));
                }
                UpdateRestoreData(listData);

                // The starting selection marks every track of the first playlist for transfer.
                foreach (var detail in musicBackupDevice.PlayLists[0].Musics)
                {
                    _transferMusics.Add(detail, true);
                }
                BackupDiretoryManager.SetTransferMusics(_transferMusics);
            }
            else
			{
				// With no playlists, a placeholder all-music row is added on the main thread, with
				// id -1, no tracks, and "0" for both count and index.
				BeginInvokeOnMainThread(delegate
				{
                    var musicItem = new IOSPlayListItem(musicBackupDevice.Device, new PlayListInfo(-1, L.AllMusic, new MusicDetail[0]), true);
                    ListUISource.Add(musicItem);
                    NSObject[] values = new NSObject[] { L.AllMusic, @"0", @"0" };
                    NSObject[] keys = new NSObject[] { RestoreListItem.BackupTypeTitle, RestoreListItem.BackupTimeTitle, L.indexPath };
                    listData.Add(NSDictionary.FromObjectsAndKeys(values, keys));
                    UpdateRestoreData(listData);
                });
            }
			OneBackupItemSelected(0);
		}

		private void SelectedPlaylistItemWillChange()
		{
			if (RestoreDelegate != null)
				RestoreDelegate.SelectedPlaylistItemWillChange(this);
		}

		private void SelectedPlaylistItemDidChange(int count, long size)
		{
			if (RestoreDelegate != null)
				RestoreDelegate.SelectedPlaylistItemDidChange(this, count, size);
		}

		private void MusicStateWillReset()
		{
			if (RestoreDelegate != null)
				RestoreDelegate.MusicStateWillReset(this);
		}

		private void MusicStateDidReset()
		{
			if (RestoreDelegate != null)
				RestoreDelegate.MusicStateDidReset(this);
		}

        /// <summary>
        /// Rebuilds the whole selection from scratch. It unchecks every playlist and marks all
        /// their tracks false, then applies each selected row in turn. Finally it totals the picked
        /// tracks; for example, two tracks of sizes 3 and 5 report count 2 and size 8. The totals
        /// go to the delegate and the map goes to BackupDiretoryManager.
        /// </summary>
        public void PlayListItemCheckEvent(NSArray selects)
        {
            int select_count = 0;
            long select_size = 0;
			SelectedPlaylistItemWillChange();

			foreach (var listItem in ListUISource)
            {
                IOSPlayListItem item = (IOSPlayListItem)listItem;
                item.ResetCheck(false);
                foreach (var detail in item.PlaylistInfo.Musics)
                {
                    _transferMusics[detail] = false;
                }              
            }

            for (int cout = 0; cout < selects.Count; cout++)
            {
                NSString nsKey = (NSString)"indexPath";
                // Each element of selects is a dictionary holding an "indexPath" value.
                NSDictionary nsDic = new NSDictionary(selects.ValueAt((uint)cout));
                int index = int.Parse(nsDic.ObjectForKey(nsKey).ToString());
                var ios_item = ListUISource[index] as IOSPlayListItem;
                ios_item.ResetCheck(true);

				// Each playlist's change is bracketed by the delegate's will-reset and did-reset
				// calls.
				MusicStateWillReset();
                if(ios_item!=null)
				CheckMusicTransfersInPlaylist(ios_item, true);

				MusicStateDidReset();
            }

            foreach (var detail in _transferMusics)
            {
                if (detail.Value)
                {
                    select_count++;
                    select_size += detail.Key.Size;
                }
            }
			SelectedPlaylistItemDidChange(select_count, select_size);
            BackupDiretoryManager.SetTransferMusics(_transferMusics);

			LoadPlistInfo(false);
        }

        /// <summary>
        /// For the IsAll row, every track already in the map gets checkState, and the map is
        /// replaced by a new dictionary. For any other row, a track is set only if no other checked
        /// playlist holds a track with the same ID. Unchecking one playlist therefore keeps tracks
        /// it shares with another checked playlist. PlayListItemCheckEvent passes true.
        /// </summary>
        private void CheckMusicTransfersInPlaylist(IOSPlayListItem current, bool checkState)
        {
            if (current.IsAll)
            {
                Dictionary<MusicDetail, bool> copyDic = new Dictionary<MusicDetail, bool>();
                foreach (var tran in _transferMusics)
                {
                    copyDic.Add(tran.Key, checkState);
                }
                _transferMusics.Clear();
                _transferMusics = copyDic;
            }
            else
            {
                foreach (var musicDetail in current.PlaylistInfo.Musics)
                {
                    bool find = false;
                    foreach (var itemData in ListUISource)
                    {
                        IOSPlayListItem item = (IOSPlayListItem)itemData;
                        // The current playlist and the first, all-tracks row are skipped, so
                        // neither counts as another playlist holding the track.
                        if (item == current || item == ListUISource[0])
                            continue;

                        if (item.IsPlayListChecked)
                        {
                            foreach (var detail in item.PlaylistInfo.Musics)
                            {
                                if (detail.ID == musicDetail.ID)
                                {
                                    find = true;
                                    break;
                                }
                            }
                        }
                        if (find)
                            break;
                    }
                    if (!find)
                    {
                        _transferMusics[musicDetail] = checkState;
                    }
                }
            }          
        }
	
        /// <summary>
        /// First selects the row, which sets Device and may raise the encryption alert. It then
        /// deletes the backup through BackupFileInfo.Delete, removes the row and sends one
        /// analytics pair.
        /// </summary>
        public void tsMenuDelete_Click(NSDictionary deleteFile)
        {
            Console.WriteLine(@"------------tsMenuDelete_Click瑙﹀彂---------");
                if (deleteFile == null)
                    return;

                NSString nsKey = (NSString)"indexPath";
                int index = int.Parse(deleteFile.ObjectForKey(nsKey).ToString());
                OneBackupItemSelected(index);
                var item = ListUISource[index] as RestoreListItem;
                if (item != null)
                {
                    item.BackupFileInfo.Delete();

                    ListUISource.RemoveAt(index);

                    Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(L.CustomEvent_5_2, L.UpgradeDataRestoreStep26); 

                    NSMutableArray listData = new NSMutableArray();

					// Rows are renumbered from zero so that indexPath again equals position; after
					// deleting index 1 of three rows, the former index 2 is sent as "1".
					int restoreIndex = 0;
                    foreach (RestoreListItem item2 in ListUISource)
                    {
						NSObject[] values = new NSObject[]{item2.backupName, item2.backupTime, restoreIndex.ToString(), item2.BackupFileInfo.FilePath};
                        NSObject[] keys = new NSObject[] { RestoreListItem.BackupTypeTitle, RestoreListItem.BackupTimeTitle, L.indexPath, RestoreListItem.BackupFilePath };
                        listData.Add(NSDictionary.FromObjectsAndKeys(values, keys));
						restoreIndex++;
                    }
                    UpdateRestoreData(listData);
                }      
        }

        /// <summary>
        /// Saves the path as the BlackBerry backup folder in app config, whatever the current type,
        /// and then refreshes.
        /// </summary>
        public void btnAddFilePath_Click(string path)
        {
            ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath = path;
            btnRefresh_Click();
        }
        #region SaveMessageDir

        /// <summary>
        /// Null or empty paths count as accessible; otherwise the result comes from
        /// AppUtilities.CanWriteToDirectory.
        /// </summary>
        public bool CheckDiretoryAccess(string path)
        {
            bool bResult = true;
            if (!string.IsNullOrEmpty(path))
            {
				if (!AppUtilities.CanWriteToDirectory(path))
                {
                    bResult = false;
                }
            }
            return bResult;
        }
        #endregion
		/// <summary>
		/// Chooses an event name by type and entry point; iCloud gets none, so nothing is sent for
		/// it. The call passes the entry label first and the event second; for example, SyroMex
		/// from home sends (RestoreEntryFromHome, AppBackupRestoreFromHome).
		/// </summary>
		public void CollectResotreType(bool IsFromHome)
		{
			string strEvent = string.Empty;
			switch (_backupFileType)
			{
				case BackupFileType.BlackBerry:
					{
						if (IsFromHome)
						{
							strEvent = L.UpgradeDataRestoreStep17;
						}
						else
						{
							strEvent = L.UpgradeDataRestoreStep27;
						}
					}
					break;
				case BackupFileType.iTunesBackup:
					{
						if (IsFromHome)
						{
							strEvent = L.UpgradeDataRestoreStep18;
						}
						else
						{
							strEvent = L.UpgradeDataRestoreStep28;
						}
					}
					break;
				case BackupFileType.iTunesMusic:
					{
						if (IsFromHome)
						{
							strEvent = L.CustomEvent_3_1_2;
						}
						else
						{
							strEvent = L.CustomEvent_3_2_2;
						}
					}
					break;
				case BackupFileType.iCloud:
					break;
				case BackupFileType.SyroMex:
					{
						if (IsFromHome)
						{
							strEvent = L.AppBackupRestoreFromHome;
						}
						else
						{
							strEvent = L.AppBackupRestoreFromSwitch;
						}
					}
					break;
			}			
			
			string strLabel = string.Empty;
			if (!string.IsNullOrEmpty(strEvent))
			{
				if (IsFromHome)
				{
					strLabel = L.RestoreEntryFromHome;
					
				}
				else
				{
					strLabel = L.RestoreEntryFromSwitch;
				}
				Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect(strLabel, strEvent);
			}
		}
		
		/// <summary>
		/// Entering Restore mode refreshes the list and records the entry as coming from home.
		/// </summary>
		public void ActionWorkModeChange(TransMode mode)
		{
			if (mode == TransMode.Restore)
			{
				btnRefresh_Click();
				CollectResotreType(true);
			}
		}

		/// <summary>
		/// Does nothing if the type is unchanged. Otherwise it disconnects and clears the current
		/// device and backup. FileType is set before refreshing, so SearchBackupFilesComplete
		/// accepts the new results and drops any that are still arriving for the old type.
		/// iTunesMusic with the process running only shows the alert and sends no analytics.
		/// </summary>
		public void restoreModeChanged(BackupFileType newType)
		{
			if (newType != _backupFileType)
			{
				if (_iphoneDevice != null)
				{
					_iphoneDevice.DisConnect();
				}

				Device = null;
				_backupfile = null;
				SelectedPathChanged();

				FileType = newType;

				if (newType == BackupFileType.iTunesMusic)
				{
					if (CheckItunesOpend())
					{
						AlertItunesOpened(); UpdateRestoreData(new NSArray());
					}
					else
					{
						btnRefresh_Click();
						CollectResotreType(false);
					}
				}
				else
				{
					btnRefresh_Click();
					CollectResotreType(false);
				}
			}

		}
		/// <summary>
		/// True when at least one process has the given name.
		/// </summary>
		private bool CheckItunesOpend()
		{
			bool IsOpend = false;
			Process[] itunesProcess = Process.GetProcessesByName(@"iTunes");
			if (itunesProcess != null)
			{
				if (itunesProcess.Length > 0)
				{
					IsOpend = true;
				}
			}

			return IsOpend;
		}
    }
}
