/*
 * Keeps a local list of the apps on an Android device in step with the device over the packet
 * session. Load sends a paged app-list query, or for the All flag a combined list and boot-app
 * query, and the response handlers rebuild the list page by page and move SyncState to Completed
 * or Error. Install reuses the listed entry for a known package or adds the new item to the list
 * before writing it. Save sends one save task per changed item. Each app's appdata directories
 * come from the ApkConfigs table when it loads, else from a default path in internal memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Android.Protocols.Packets;
namespace ZALRELIN.Device.Android
{
	/// <summary>
	/// The owner supplies the session, the device's storage information and its file manager that
	/// the methods below rely on.
	/// </summary>
	internal class AppItemList : DataItemList<AndroidAppItem, IDeviceAppItem>, IAppItemList, IMobilePageReadSync, ICollection, IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		private AppManager owner;

		/// <summary>
		/// Set to Inited when a General load starts, to Completed by the handler that sees the last
		/// page, and to Error on any failed response.
		/// </summary>
		private SyncState syncState;

		public SyncState SyncState
		{
			get
			{
				return this.syncState;
			}
			internal set
			{
				this.syncState = value;
			}
		}

		public MobileSyncMethods SupportSyncMethods
		{
			get
			{
				return MobileSyncMethods.GetAll | MobileSyncMethods.PutAll;
			}
		}

		public MobileSyncSupports SyncSupports
		{
			get
			{
				return MobileSyncSupports.GetAll | MobileSyncSupports.PutAll;
			}
		}

		internal AppItemList(AppManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Returns the list to NotInited and empties it, so a later AppManager.PrepareSave for Sync
		/// loads it again instead of treating it as complete.
		/// </summary>
		internal void Reset()
		{
			this.syncState = SyncState.NotInited;
			base.ListClear();
		}

		/// <summary>
		/// The returned item is the listed entry when the package is already known, else the new
		/// item. Example: listed VersionCode 5, overwrite false: an incoming 3 or 5 gives a failed
		/// dummy task, while an incoming 7 is written through the listed entry.
		/// </summary>
		public IDeviceAppItem Install(string path, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler callback, object userState, out IAsyncTask task)
		{
			AndroidAppItem androidAppItem = new AndroidAppItem(this.owner, path);
			bool flag = this.IsAppExistsAndNotNewVersion(ref androidAppItem);
			if (!overwrite && flag)
			{
				task = new DummyAsyncTask(false, "install_failed_already_exists", callback, null);
			}
			else
			{
				task = androidAppItem.Write(path, appInstallMedia, true, callback, userState);
			}
			return androidAppItem;
		}

		public IDeviceAppItem Install(Stream sourceStream, string destFileName, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler completed, object userState, out IAsyncTask task)
		{
			// The position is restored after the AndroidAppItem constructor, so Write reads the
			// stream from the same place no matter how far the constructor read.
			long position = sourceStream.Position;
			AndroidAppItem androidAppItem = new AndroidAppItem(this.owner, sourceStream, destFileName);
			sourceStream.Position = position;
			bool flag = this.IsAppExistsAndNotNewVersion(ref androidAppItem);
			if (!overwrite && flag)
			{
				task = new DummyAsyncTask(false, "install_failed_already_exists", completed, null);
			}
			else
			{
				task = androidAppItem.Write(sourceStream, destFileName, appInstallMedia, true, completed, userState);
			}
			return androidAppItem;
		}

		/// <summary>
		/// Matches on package name with a case-insensitive, current-culture comparison. On a match
		/// it swaps in the listed item through ref and returns true when the incoming VersionCode
		/// is lower than or equal to the listed one. With no match it adds the new item to the
		/// list, which is a side effect, and returns false.
		/// </summary>
		private bool IsAppExistsAndNotNewVersion(ref AndroidAppItem appItem)
		{
			foreach (AndroidAppItem androidAppItem in this)
			{
				if (string.Equals(androidAppItem.PackageName, appItem.PackageName, StringComparison.CurrentCultureIgnoreCase))
				{
					bool result = appItem.VersionCode <= androidAppItem.VersionCode;
					appItem = androidAppItem;
					return result;
				}
			}
			base.Add(appItem);
			return false;
		}

		/// <summary>
		/// This overload and the two below use a page size of 20 unless the caller passes one, and
		/// use the General flag unless flags are given.
		/// </summary>
		public IAsyncTask Load(AppsLoadFlags methods, SyncCompletedHandler completed, object userState)
		{
			return this.Load(20, methods, null, completed, userState);
		}

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			return this.Load(20, AppsLoadFlags.General, null, callback, userState);
		}

		public IAsyncTask Load(int pageSize, SyncPageReadHandler pageComplated, SyncCompletedHandler callback, object userState)
		{
			return this.Load(pageSize, AppsLoadFlags.General, pageComplated, callback, userState);
		}

		/// <summary>
		/// General pages through GetAppList with OnLoadAppdataList. All sends a read query handled
		/// by OnLoadAppList and a bootapp query handled by OnLoadBootAppList in one task, and
		/// pageComplated is not used in that case. Any other flag throws NotImplementedException.
		/// </summary>
		private IAsyncTask Load(int pageSize, AppsLoadFlags flags, SyncPageReadHandler pageComplated, SyncCompletedHandler completed, object userState)
		{
			if (flags == AppsLoadFlags.General)
			{
				this.syncState = SyncState.Inited;
				return Protocols.AppOperator.GetAppList(this.owner.Session, pageSize, new Protocols.Packets.IQResponseEventHandler(this.OnLoadAppdataList), pageComplated, completed, userState);
			}
			if (flags == AppsLoadFlags.All)
			{
				MultiIQQueryTask multiIQQueryTask = new MultiIQQueryTask(this.owner.Session, null, completed, userState);
				multiIQQueryTask.Add(new Protocols.Packets.IQPacket(Protocols.Packets.IQPacketType.get, new AppInfoQuery(Protocols.Packets.MediaAction.read, pageSize, true)), new Protocols.Packets.IQResponseEventHandler(this.OnLoadAppList), userState);
				multiIQQueryTask.Add(new Protocols.Packets.IQPacket(Protocols.Packets.IQPacketType.get, new AppInfoQuery(Protocols.Packets.MediaAction.bootapp, pageSize, true)), new Protocols.Packets.IQResponseEventHandler(this.OnLoadBootAppList), userState);
				multiIQQueryTask.Start();
				return multiIQQueryTask;
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// The first page empties the list, so a repeated load replaces the items rather than
		/// adding to them.
		/// </summary>
		private void OnLoadAppdataList(object sender, Protocols.Packets.IQResponseEventArgs args)
		{
			if (args.State == Protocols.Packets.IQResponseType.response)
			{
				if (args.IsFirstPage)
				{
					base.ListClear();
				}
				AppResponse response = args.GetResponse<AppResponse>();
				// The config lookup and every add for a page run under a lock on this list.
				lock (this)
				{
					try
					{
						// If the config table fails to load, every app gets only the default
						// directory, /data/data/<package> in Memory.
						bool flag = ApkConfigs.GetInstance().Load();
						if (response.items != null)
						{
							AppResponse.AppNode[] items = response.items;
							for (int i = 0; i < items.Length; i++)
							{
								AppResponse.AppNode node = items[i];
								AndroidAppItem androidAppItem = new AndroidAppItem(this.owner, node);
								if (flag)
								{
									// A configured package and version gets one directory for each
									// configured data path, placed on the first medium where the
									// path exists. A path found on no medium is skipped.
									ApkConfig apkConfig = ApkConfigs.GetInstance().Search(androidAppItem.PackageName, androidAppItem.Version);
									if (apkConfig != null)
									{
										
										foreach (ApkDataPath current in apkConfig.AppDataPathList)
										{
											ApkDataPath path = current;
											StoreMedium storeMedium = this.SelectAvaliablePath(androidAppItem, path);
											if (storeMedium != StoreMedium.Null)
											{
												IAppdataDirectory appdataDirectory = androidAppItem.Appdatas.Add(path.Path, storeMedium);
											}
										}
									}
									else
									{
										IAppdataDirectory appdataDirectory = androidAppItem.Appdatas.Add(string.Format("/data/data/{0}", androidAppItem.PackageName), StoreMedium.Memory);
									}
								}
								else
								{
									IAppdataDirectory appdataDirectory = androidAppItem.Appdatas.Add(string.Format("/data/data/{0}", androidAppItem.PackageName), StoreMedium.Memory);
								}
								base.ListAdd(androidAppItem);
								androidAppItem.AcceptChanges();
								
							}
						}
					}
					catch (Exception ex)
					{
						// An exception drops the rest of this page's nodes, but the last page
						// still marks the list Completed below.
						Loger.WriteLine(ex.ToString(), LogLevel.Error);
					}
					if (args.IsLastPage)
					{
						this.syncState = SyncState.Completed;
						Loger.WriteLine("IsLastPage", LogLevel.Error);
					}
				}
			}
			else
			{
				this.syncState = SyncState.Error;
			}
		}

		/// <summary>
		/// Same paging as OnLoadAppdataList, but without appdata directories and without the lock.
		/// </summary>
		private void OnLoadAppList(object sender, Protocols.Packets.IQResponseEventArgs args)
		{
			if (args.State == Protocols.Packets.IQResponseType.response)
			{
				if (args.IsFirstPage)
				{
					base.ListClear();
				}
				AppResponse response = args.GetResponse<AppResponse>();
				if (response.items != null)
				{
					AppResponse.AppNode[] items = response.items;
					for (int i = 0; i < items.Length; i++)
					{
						AppResponse.AppNode node = items[i];
						AndroidAppItem androidAppItem = new AndroidAppItem(this.owner, node);
						base.ListAdd(androidAppItem);
						androidAppItem.AcceptChanges();
					}
				}
				if (args.IsLastPage)
				{
					this.syncState = SyncState.Completed;
				}
				
			}
			else
			{
				this.syncState = SyncState.Error;
			}
		}

		/// <summary>
		/// Compares names case-sensitively, unlike Find, and skips system apps. It only sets IsBoot
		/// and never clears it.
		/// </summary>
		private void CheckAppIsBootApp(string appPackageName)
		{
			foreach (AndroidAppItem androidAppItem in this)
			{
				if (!androidAppItem.IsSystem)
				{
					if (androidAppItem.PackageName == appPackageName)
					{	
						androidAppItem.IsBoot = true;
					}
				}
			}
		}

		/// <summary>
		/// Does not clear the list, so only items already present when a page arrives get marked as
		/// boot apps.
		/// </summary>
		private void OnLoadBootAppList(object sender, Protocols.Packets.IQResponseEventArgs args)
		{
			if (args.State == Protocols.Packets.IQResponseType.response)
			{
				AppBootResponse response = args.GetResponse<AppBootResponse>();
				if (response.items != null)
				{
					AppBootResponse.ApppackagenameNode[] items = response.items;
					for (int i = 0; i < items.Length; i++)
					{
						AppBootResponse.ApppackagenameNode appBootResponse = items[i];
						this.CheckAppIsBootApp(appBootResponse.packagename);
					}
				}
				if (args.IsLastPage)
				{
					this.syncState = SyncState.Completed;
				}
			}
			else
			{
				this.syncState = SyncState.Error;
			}
		}

		/// <summary>
		/// Tries the path's own medium first, then two fallbacks: Memory, then Card, then
		/// ExternalCard; Card, then ExternalCard, then Memory; ExternalCard, then Card, then
		/// Memory. Example: a Card path that exists only in Memory returns Memory. Any other Kind
		/// leaves all three as Null, so every check fails and the result is Null.
		/// </summary>
		private StoreMedium SelectAvaliablePath(AndroidAppItem app, ApkDataPath path)
		{
			StoreMedium firstMedium = StoreMedium.Null;
			StoreMedium storeMedium = StoreMedium.Null;
			StoreMedium storeMedium2 = StoreMedium.Null;
			StoreMedium kind = path.Kind;
			switch (kind)
			{
			case StoreMedium.Memory:
				firstMedium = StoreMedium.Memory;
				storeMedium = StoreMedium.Card;
				storeMedium2 = StoreMedium.ExternalCard;
				break;
			case StoreMedium.Card:
				firstMedium = StoreMedium.Card;
				storeMedium = StoreMedium.ExternalCard;
				storeMedium2 = StoreMedium.Memory;
				break;
			case StoreMedium.ExternalCard:
				firstMedium = StoreMedium.ExternalCard;
				storeMedium = StoreMedium.Card;
				storeMedium2 = StoreMedium.Memory;
				break;
			}
			if (string.IsNullOrEmpty(this.Exists(path, firstMedium)))
			{
				if (string.IsNullOrEmpty(this.Exists(path, storeMedium)))
				{
					if (string.IsNullOrEmpty(this.Exists(path, storeMedium2)))
					{
						return StoreMedium.Null;
					}
					return storeMedium2;
				}
				else
				{
					return storeMedium;
				}
			}
			else
			{
				return firstMedium;
			}
		}

		/// <summary>
		/// Returns the combined full path when the file exists, and an empty string when it is
		/// missing or the medium has no storage info, for example a device without a card.
		/// </summary>
		private string Exists(ApkDataPath path, StoreMedium firstKind)
		{
			StorageSpaceInfos storageInfos = this.owner.Device.StorageInfos;
			IFileManager fileManager = this.owner.Device.FileManager;
			IStorageSpaceInfo storageInfo = null;
			switch (firstKind)
			{
			case StoreMedium.Memory:
				storageInfo = storageInfos.Memory;
				break;
			case StoreMedium.Card:
				storageInfo = storageInfos.Card;
				break;
			case StoreMedium.ExternalCard:
				storageInfo = storageInfos.ExternalCard;
				break;
			}
			if (storageInfo == null)
			{
				return string.Empty;
			}
			string text = fileManager.Path.Combine(storageInfo.RootPath, path.Path);
			if (fileManager.Exists(text))
			{
				return text;
			}
			return string.Empty;
		}

		/// <summary>
		/// Adds one sub-task per item from GetChanges and starts them together. With no changes the
		/// task is started empty.
		/// </summary>
		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			MultiIQQueryTask multiIQQueryTask = new MultiIQQueryTask(this.owner.Session, allCompleted, userState);
			AndroidAppItem[] changes = base.GetChanges();
			for (int i = 0; i < changes.Length; i++)
			{
				AndroidAppItem androidAppItem = changes[i];
				multiIQQueryTask.Add(androidAppItem.GetSaveTask(itemCompleted, userState));
			}
			multiIQQueryTask.Start();
			return multiIQQueryTask;
		}

		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			return this.Save(callback, null, userState);
		}

		/// <summary>
		/// Blocks for up to 20000 ms. If the APK does not decode or has no package name, it returns
		/// false without contacting the device. A timeout or an error response also gives false,
		/// and the task is cancelled in every case once the wait ends.
		/// </summary>
		public bool IsInstalled(string path)
		{
			bool isInstalled = false;
			using (ApkDecoder apkDecoder = new ApkDecoder(path))
			{
				if (apkDecoder.DecodePackage() && !string.IsNullOrEmpty(apkDecoder.PackageName))
				{
					Protocols.Packets.IQResponseEventHandler iQResponseEventHandler = delegate(object sender, Protocols.Packets.IQResponseEventArgs e)
					{
						if (e.State == Protocols.Packets.IQResponseType.response)
						{
							InstalledAppResponse response = e.GetResponse<InstalledAppResponse>();
							isInstalled = response.exist;
						}
					};
					IAsyncTask asyncTask = this.owner.Session.SendIQPacket(new Protocols.Packets.IQPacket(Protocols.Packets.IQPacketType.get, new AppInfoQuery(Protocols.Packets.MediaAction.exist, apkDecoder.PackageName)), iQResponseEventHandler, null);
					bool done = asyncTask.WaitDone(20000);
					asyncTask.Cancel();
				}
			}
			return isInstalled;
		}

		IDeviceAppItem IAppItemList.Find(string packageName)
		{
			return this.Find(packageName);
		}

		/// <summary>
		/// Compares case-insensitively and returns the first match, or null when no item matches.
		/// </summary>
		public AndroidAppItem Find(string packageName)
		{
			AndroidAppItem androidAppItem;
			foreach (AndroidAppItem androidAppItem2 in this)
			{
				androidAppItem = androidAppItem2;
				if (string.Compare(androidAppItem.PackageName, packageName, true) == 0)
				{
					return androidAppItem;
				}
			}
			return null;
		}

		/// <summary>
		/// These explicit interface members forward to the base list.
		/// </summary>
		void IAppItemList.Clear()
		{
			base.Clear();
		}

		bool IAppItemList.Remove(IDeviceAppItem value)
		{
			return base.Remove(value);
		}

		void IAppItemList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IDeviceAppItem IAppItemList.this[int index]
		{
			get
			{
				return base[index];
			}
		}

		int IMobileReadSync.SyncVersion
		{
			get
			{
				return base.SyncVersion;
			}
		}
	}
}
