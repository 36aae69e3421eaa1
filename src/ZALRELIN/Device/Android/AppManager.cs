/*
 * Owns the device's app list and handles app-level requests over the device session. The
 * constructor registers handlers for packageadd and packageremove messages, which, outside cable
 * mode, notify each listed item whose package name matches. PrepareSave picks by purpose between
 * an immediate success, a list load and a clear of all apps on the device. ClearAll's response
 * empties the list and marks it Completed. IsAllowUnMarketInstall sends a blocking query and keeps
 * the pending task in a field, so CancelGetAllowUnMarket can cancel it.
 */
using System;
using System.Xml;
using ZALRELIN.Device.Android.Protocols.Packets;
namespace ZALRELIN.Device.Android
{
	internal class AppManager : IAppManager, IMobilePrepareSaveSync, IMediaCapacitability
	{
		private AndroidDevice device;

		private AppItemList appList;

		/// <summary>
		/// Holds the pending IsAllowUnMarketInstall query while it waits, and is null otherwise.
		/// </summary>
		private IAsyncTask unmakettask;

		private static string[] supportFileExtensions = new string[]
		{
			"apk"
		};

		public AppItemList Applications
		{
			get
			{
				return this.appList;
			}
		}

		IAppItemList IAppManager.Applications
		{
			get
			{
				return this.appList;
			}
		}

		public AndroidDevice Device
		{
			get
			{
				return this.device;
			}
		}
		public Protocols.Session Session
		{
			get
			{
				return this.device.Session;
			}
		}

		public MobileSyncSupports SyncSupports
		{
			get
			{
				return MobileSyncSupports.GetAll | MobileSyncSupports.PutAll;
			}
		}

		public string[] SupportFileExtensions
		{
			get
			{
				return AppManager.supportFileExtensions;
			}
		}

		public IEncodeParams EncodeParams
		{
			get
			{
				return null;
			}
		}

		public MediaCapacitability Capacitabilities
		{
			get
			{
				return MediaCapacitability.CanGet | MediaCapacitability.CanPut | MediaCapacitability.CanClear;
			}
		}

		/// <summary>
		/// Copies the field to a local before clearing it, so the cancel acts on the task that was
		/// read even if the field changes in between.
		/// </summary>
		public void CancelGetAllowUnMarket()
		{
			IAsyncTask asyncTask = this.unmakettask;
			if (asyncTask != null)
			{
				
				this.unmakettask = null;
				asyncTask.Cancel();
			}
		}
		public AppManager(AndroidDevice device)
		{
			this.device = device;
			this.appList = new AppItemList(this);

			// The XPath filters route only message bodies with these namespaces to the handlers
			// below.
			device.Session.PacketDispatcher.AddHandler("/msg/body[@ns='packageadd']", new Protocols.ReceivePacketHandler(this.OnWiFiPackageInstallCompleted));
			device.Session.PacketDispatcher.AddHandler("/msg/body[@ns='packageremove']", new Protocols.ReceivePacketHandler(this.OnWiFiPackageUnInstallCompleted));
		}

		/// <summary>
		/// Ignored in Cable mode. The list is walked from the end and every item with a
		/// case-insensitive name match is notified.
		/// </summary>
		private void OnWiFiPackageInstallCompleted(object sender, XmlElement packet)
		{
			if (this.device.ConnectionMode != DeviceConnectionMode.Cable)
			{
				if (packet != null)
				{
					Protocols.Packets.MsgResponsePacket msgResponsePacket = new Protocols.Packets.MsgResponsePacket(packet, typeof(AppPackageAddMsgBody));
					AppPackageAddMsgBody appPackageAddMsgBody = msgResponsePacket.Body as AppPackageAddMsgBody;
					if (appPackageAddMsgBody != null && appPackageAddMsgBody.item != null)
					{
						string name = appPackageAddMsgBody.item.name;
						for (int i = this.appList.Count - 1; i >= 0; i--)
						{
							AndroidAppItem androidAppItem = this.appList[i] as AndroidAppItem;
							if (string.Compare(androidAppItem.PackageName, name, true) == 0)
							{
								androidAppItem.OnWiFiInstallCompleted(EventArgs.Empty);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same as the install handler, but it skips entries that are not AndroidAppItem.
		/// </summary>
		private void OnWiFiPackageUnInstallCompleted(object sender, XmlElement packet)
		{
			if (this.device.ConnectionMode != DeviceConnectionMode.Cable)
			{
				if (packet != null)
				{
					Protocols.Packets.MsgResponsePacket msgResponsePacket = new Protocols.Packets.MsgResponsePacket(packet, typeof(AppPackageRemoveMsgBody));
					AppPackageRemoveMsgBody appPackageRemoveMsgBody = msgResponsePacket.Body as AppPackageRemoveMsgBody;
					if (appPackageRemoveMsgBody != null && appPackageRemoveMsgBody.item != null)
					{
						string name = appPackageRemoveMsgBody.item.name;
						for (int i = this.appList.Count - 1; i >= 0; i--)
						{
							AndroidAppItem androidAppItem = this.appList[i] as AndroidAppItem;
							if (androidAppItem != null)
							{
								if (string.Compare(androidAppItem.PackageName, name, true) == 0)
								{
									androidAppItem.OnWiFiUnInstallCompleted(EventArgs.Empty);
								}
							}
						}
					}
				}
			}
		}

		internal void Reset()
		{
			this.appList.Reset();
		}

		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
		{
			return this.Session.SendIQPacket(new Protocols.Packets.IQPacket(Protocols.Packets.IQPacketType.set, new Protocols.Packets.MediaIQQuery("installedappinfo", Protocols.Packets.MediaAction.remove)), new Protocols.Packets.IQResponseEventHandler(this.OnClearAll), completed, userState);
		}

		/// <summary>
		/// Normal succeeds at once. Sync succeeds at once when the list is already Completed,
		/// otherwise it runs a General load with page size 20. MakeVerion clears all apps on the
		/// device. Any other value throws.
		/// </summary>
		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			switch (purpose)
			{
			case PurposeOfPrepareSave.Normal:
				return new DummyAsyncTask(true, completed, userState);
			case PurposeOfPrepareSave.Sync:
				if (this.appList.SyncState == SyncState.Completed)
				{
					return new DummyAsyncTask(true, completed, userState);
				}
				return this.appList.Load(completed, userState);
			case PurposeOfPrepareSave.MakeVerion:
				return this.ClearAll(completed, userState);
			default:
				throw new ArgumentOutOfRangeException("Purpose");
			}
		}

		/// <summary>
		/// Only a successful response empties the local list, and it then marks it Completed so a
		/// Sync prepare does not reload it.
		/// </summary>
		private void OnClearAll(object sender, Protocols.Packets.IQResponseEventArgs e)
		{
			if (e.State == Protocols.Packets.IQResponseType.response)
			{
				this.appList.ListClear();
				this.appList.SyncState = SyncState.Completed;
			}
			else
			{
				this.appList.SyncState = SyncState.Error;
			}
		}

		/// <summary>
		/// Blocks for up to 20000 ms and gives false on an error response or a timeout. A timeout
		/// cancels the query, and the field is cleared by the handler as well as after the wait.
		/// </summary>
		public bool IsAllowUnMarketInstall
		{
			get
			{
				bool allowUnmarket = false;
				Protocols.Packets.IQResponseEventHandler iQResponseEventHandler = delegate(object sender, Protocols.Packets.IQResponseEventArgs e)
				{
					if (e.State == Protocols.Packets.IQResponseType.response)
					{
						Protocols.Packets.InstallAppResponse response = e.GetResponse<Protocols.Packets.InstallAppResponse>();
						allowUnmarket = response.unmarket;
					}
					this.unmakettask = null;
				};
				IAsyncTask asyncTask = this.Session.SendIQPacket(new Protocols.Packets.IQPacket(Protocols.Packets.IQPacketType.get, new Protocols.Packets.MediaIQQuery("installedappinfo", Protocols.Packets.MediaAction.prop)), iQResponseEventHandler, this);
				this.unmakettask = asyncTask;
				if (asyncTask != null && !asyncTask.WaitDone(20000))
				{
					asyncTask.Cancel();
				}
				this.unmakettask = null;
				return allowUnmarket;
			}
		}
	}
}
