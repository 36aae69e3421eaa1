/*
 * Keeps item statistics for a source phone and an optional destination phone, and mirrors them
 * into the transfer screen's rows for contacts, calendar, apps, call history, messages, photos,
 * music and videos. Assigning Device creates one TransferItemList per distinct device. Each list
 * is kept in a per-instance list guarded by a static lock and subscribed to one shared
 * load-finished handler. That handler ignores devices that are neither the current source nor the
 * destination; otherwise it redraws every row on the main thread and raises DeviceStateLoaded once
 * StatLoaded holds. GetTransferParam and HaveCopy decide per category from the source's check
 * state and count and the destination's capability flags. A new TransferItemList receives whatever
 * transUI holds at the moment Device is assigned.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Timers;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MobileTrans.UI;
using ZALRELIN.Device;

namespace MobileTrans
{
	#region TransferItemController
	public class TransferItemController:NSObject, ITransferStatisticsControl
	{
		/// <summary>
		/// Source device whose statistics fill the rows; null until Device is assigned.
		/// </summary>
		private ZALRELIN.Device.IMobileDevice device = null;
		/// <summary>
		/// Destination device; when null, rows can show counts but stay disabled and nothing is
		/// marked for transfer.
		/// </summary>
		private ZALRELIN.Device.IMobileDevice oppositeDevice = null;
		/// <summary>
		/// Holds one entry per device ever assigned to Device; nothing in this class removes
		/// entries.
		/// </summary>
		private List<TransferItemList> transferItemInfoList = null;
		public Transface transUI = null;
		/// <summary>
		/// Built once in the constructor and attached to every TransferItemList, so all devices
		/// report through the same closure.
		/// </summary>
		private EventHandler iTemLoadFinishEventHandler;
		public event EventHandler DeviceStateLoaded;
		public TransferItemController ()
		{
			transferItemInfoList = new List<TransferItemList> ();
			InitItemLoadFinishEventHandle ();
		}

		/// <summary>
		/// Static, so the lock is shared by every controller instance even though each has its own
		/// list.
		/// </summary>
		static readonly object iTemLoadListLock = new object ();

		private void OnDeviceStateLoad (EventArgs e)
		{
			EventHandler handler = DeviceStateLoaded;
			if (handler != null) {
				handler (this, e);
			}
		}
		/// <summary>
		/// A category counts as supported only if every flag in whichItem is set on the source and,
		/// when present, on the destination. Example: source Contact|Photo, destination Contact
		/// gives Photo NotSupported. With no source it is NotSupported. Unloaded statistics or a
		/// negative TotalCount leave the row as it was.
		/// </summary>
		private void UpdateItemUIState (ZALRELIN.Device.DeviceCapacitabilities whichItem, MobileTrans.UI.TransferContent whichUI, TransferStatisticsItem statistics)
		{
			bool bSupported = false; 
			if (device != null && oppositeDevice != null) {
				bSupported = ((oppositeDevice.Capacitabilities & whichItem) == whichItem) &&
					((device.Capacitabilities & whichItem) == whichItem);
			} else if (device != null) {
				bSupported = ((device.Capacitabilities & whichItem) == whichItem);
			}
			if (!bSupported) {
				transUI.SetContentState (whichUI, MobileTrans.UI.TransferContentState.NotSupported);				
			} else {
				if (statistics.IsLoaded) {
					if (statistics.TotalCount >= 0) {
						transUI.SetContentItemCount (whichUI, statistics.TotalCount);
						transUI.SetContentState (whichUI, MobileTrans.UI.TransferContentState.Available);
						// A loaded count of 0 shows Available with 0 but disabled and unchecked; a
						// positive count is enabled only when a destination exists.
						if (statistics.TotalCount > 0 && oppositeDevice != null) {
							transUI.SetContentEnable (whichUI, true);
							transUI.SetContentChecked (whichUI, statistics.SaveChecked);
						} else {
							transUI.SetContentEnable (whichUI, false);
							transUI.SetContentChecked (whichUI, false);
						}
					}
				}
			}
		}
		/// <summary>
		/// Redraws all eight rows from the source's list; does nothing if transUI is unset or the
		/// source has no list.
		/// </summary>
		private void OnDeviceStateLoading(EventArgs e)
		{
			if (transUI != null) {
				TransferItemList tItemInfo = getTransferItemListByDevice (device);
				if (tItemInfo != null) {
					UpdateItemUIState (DeviceCapacitabilities.Contact, MobileTrans.UI.TransferContent.Contact, tItemInfo.StContact);
					UpdateItemUIState (DeviceCapacitabilities.Calendar, MobileTrans.UI.TransferContent.Calendar, tItemInfo.StCalendar);
					UpdateItemUIState (DeviceCapacitabilities.App, MobileTrans.UI.TransferContent.App, tItemInfo.StApp);
					UpdateItemUIState (DeviceCapacitabilities.Calllog, MobileTrans.UI.TransferContent.CallHistory, tItemInfo.StCallLog);
					UpdateItemUIState (DeviceCapacitabilities.SMS, MobileTrans.UI.TransferContent.Message, tItemInfo.StSMS);
					UpdateItemUIState (DeviceCapacitabilities.Photo, MobileTrans.UI.TransferContent.Photo, tItemInfo.StPhoto);
					UpdateItemUIState (DeviceCapacitabilities.Music, MobileTrans.UI.TransferContent.Music, tItemInfo.StMusic);
					UpdateItemUIState (DeviceCapacitabilities.Video, MobileTrans.UI.TransferContent.Video, tItemInfo.StVideo);
				}
			}
		}
		public void InitItemLoadFinishEventHandle ()
		{
			// Runs on whichever thread raises itemLoadedFinish; the cast assumes the event args
			// are TransferItemInfoLoadFinishEventArgs.
			iTemLoadFinishEventHandler = delegate (object sender, EventArgs e) {
				TransferItemInfoLoadFinishEventArgs fe = (TransferItemInfoLoadFinishEventArgs)e;
				// Lists for earlier devices stay subscribed, so their late completions are dropped
				// here.
				if (fe.Device != device && fe.Device != oppositeDevice)
					return;

				// Queued asynchronously; the device fields are read again when the block runs, not
				// when the event fired.
				BeginInvokeOnMainThread (() => {
					#region updateUIState
					if (transUI != null) {
						OnDeviceStateLoading (EventArgs.Empty);
						if (StatLoaded) {
							OnDeviceStateLoad(EventArgs.Empty);
						}
					}
					#endregion
				});
			};
		}
		/// <summary>
		/// The null check, lookup and add happen under one lock so two threads cannot add two lists
		/// for the same device. The lookup takes the same lock again, which a C# lock allows on the
		/// same thread. Reassigning a device seen before reuses its list, with its loaded counts
		/// and check states.
		/// </summary>
		public IMobileDevice Device {
			set {
				device = value;
				lock (iTemLoadListLock) {
					if (value != null) {
						TransferItemList tItem = getTransferItemListByDevice (value);
						if (tItem == null) {
							TransferItemList tInfo = new TransferItemList (value, transUI);
							tInfo.itemLoadedFinish += iTemLoadFinishEventHandler;
							transferItemInfoList.Add (tInfo);
						}
					}
				}
			}
			get {
				return device;
			}
		}
		/// <summary>
		/// Unlike Device, assigning here creates no list, so the destination has statistics only if
		/// it was once assigned as source.
		/// </summary>
		public IMobileDevice OppositeDevice {
			set {
				oppositeDevice = value;
			}
			get {
				return oppositeDevice;
			}
		}
		public void GARNOVODataCollectTransInfo (MobileTrans.UI.TransMode currentMode)
		{
		}
		/// <summary>
		/// Returns a default TransferParam if either device is null or the source has no list. A
		/// flag is true only when the category is checked, its count is above 0 and the destination
		/// has the flag. Example: 12 checked messages with a destination lacking SMS gives false.
		/// </summary>
		public 	TransferParam GetTransferParam ()
		{
			TransferParam tParam = new TransferParam ();
			if (device == null) {
				return tParam;
			}
			if (oppositeDevice == null) {
				return tParam;
			}
			TransferItemList tInfo = getTransferItemListByDevice (device);
			if (tInfo == null) {
				return tParam;
			}
			TransferParam transferParam = new TransferParam ();
			transferParam.AppNeedTransfer = ((tInfo.StApp.SaveChecked) &&
				tInfo.StApp.TotalCount > 0 &&
				((oppositeDevice.Capacitabilities & DeviceCapacitabilities.App) == DeviceCapacitabilities.App));
			transferParam.CalendarNeedTransfer = ((tInfo.StCalendar.SaveChecked) &&
				tInfo.StCalendar.TotalCount > 0 &&
				((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Calendar) == DeviceCapacitabilities.Calendar));
			transferParam.ContactNeedTransfer = ((tInfo.StContact.SaveChecked) &&
				tInfo.StContact.TotalCount > 0 &&
				((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Contact) == DeviceCapacitabilities.Contact));
			transferParam.CallLogNeedTransfer = ((tInfo.StCallLog.SaveChecked) &&
				tInfo.StCallLog.TotalCount > 0 &&
				((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Calllog) == DeviceCapacitabilities.Calllog));
			transferParam.SMSNeedTransfer = ((tInfo.StSMS.SaveChecked) &&
				tInfo.StSMS.TotalCount > 0 &&
				((oppositeDevice.Capacitabilities & DeviceCapacitabilities.SMS) == DeviceCapacitabilities.SMS));
			transferParam.MusicNeedTransfer = ((tInfo.StMusic.SaveChecked) &&
				tInfo.StMusic.TotalCount > 0 &&
				((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Music) == DeviceCapacitabilities.Music));
			transferParam.VideoNeedTransfer = ((tInfo.StVideo.SaveChecked) &&
				tInfo.StVideo.TotalCount > 0 &&
				((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Video) == DeviceCapacitabilities.Video));
			transferParam.PhotoNeedTransfer = ((tInfo.StPhoto.SaveChecked) &&
				tInfo.StPhoto.TotalCount > 0 &&
				((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Photo) == DeviceCapacitabilities.Photo));
			return transferParam;
		}
		/// <summary>
		/// A destination that is set but offline counts as invalid.
		/// </summary>
		private bool IsDestinationDeviceValid ()
		{
			IMobileDevice opDevice = OppositeDevice;
			return (opDevice != null && opDevice.IsOnline);
		}
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden),
		Browsable (false)]
		public bool StatLoaded {
			get {
				bool bResult = false;
				bool syncResult = false;
				TransferItemList tItemInfo = getTransferItemListByDevice (Device);
				if (tItemInfo != null) {
					syncResult = tItemInfo.IsLoaded;
				}
				bResult = (syncResult && IsDestinationDeviceValid ());
				return bResult;
			}
		}
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden),
		Browsable (false)]
		public bool HaveCopy {
			get {
				bool bHaveCopy = false;
				TransferItemList tItemInfo = getTransferItemListByDevice (device);
				if (tItemInfo != null && oppositeDevice != null) {
					// Reads oppositeDevice only when a destination is set; without one nothing
					// can be copied.
					bHaveCopy |= ((tItemInfo.StApp.SaveChecked) &&
						tItemInfo.StApp.TotalCount > 0 &&
						((oppositeDevice.Capacitabilities & DeviceCapacitabilities.App) == DeviceCapacitabilities.App));
					bHaveCopy |= ((tItemInfo.StCalendar.SaveChecked) &&
						tItemInfo.StCalendar.TotalCount > 0 &&
						((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Calendar) == DeviceCapacitabilities.Calendar));
					bHaveCopy |= ((tItemInfo.StContact.SaveChecked) &&
						tItemInfo.StContact.TotalCount > 0 &&
						((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Contact) == DeviceCapacitabilities.Contact));
					bHaveCopy |= ((tItemInfo.StCallLog.SaveChecked) &&
						tItemInfo.StCallLog.TotalCount > 0 &&
						((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Calllog) == DeviceCapacitabilities.Calllog));
					bHaveCopy |= ((tItemInfo.StSMS.SaveChecked) &&
						tItemInfo.StSMS.TotalCount > 0 &&
						((oppositeDevice.Capacitabilities & DeviceCapacitabilities.SMS) == DeviceCapacitabilities.SMS));
					bHaveCopy |= ((tItemInfo.StMusic.SaveChecked) &&
						tItemInfo.StMusic.TotalCount > 0 &&
						((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Music) == DeviceCapacitabilities.Music));
					bHaveCopy |= ((tItemInfo.StVideo.SaveChecked) &&
						tItemInfo.StVideo.TotalCount > 0 &&
						((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Video) == DeviceCapacitabilities.Video));
					bHaveCopy |= ((tItemInfo.StPhoto.SaveChecked) &&
						tItemInfo.StPhoto.TotalCount > 0 &&
						((oppositeDevice.Capacitabilities & DeviceCapacitabilities.Photo) == DeviceCapacitabilities.Photo));
				}
				return bHaveCopy;
			}
		}
		[Browsable (false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public bool CanCopyContacts {
			get {
				bool canCopyContacts = false;
				// Scans without the lock and matches by reference; false when the source has no
				// entry.
				for(int i = 0; i < transferItemInfoList.Count; ++i)
				{
					if(transferItemInfoList[i].Device == device)
					{
						canCopyContacts=transferItemInfoList[i].CanCopyContacts;
						break;
					}
				}
				return canCopyContacts;
			}
		}
		/// <summary>
		/// Does nothing when the source is null or offline. InvokeOnMainThread blocks until all
		/// rows show Updating, then loading starts on the calling thread. Results reach the rows
		/// through the load-finished handler. The autorelease pool drains native objects created
		/// during this call.
		/// </summary>
		public void LoadStatisticsInfo (IMobileDevice device, bool forceReload)
		{
			using (var pool = new NSAutoreleasePool ()) {
				IMobileDevice currentDevice = this.device;
				if (currentDevice != null && currentDevice.IsOnline) {
					InvokeOnMainThread (() => {
						transUI.SetContentState (MobileTrans.UI.TransferContent.Contact, MobileTrans.UI.TransferContentState.Updating);
						transUI.SetContentState (MobileTrans.UI.TransferContent.Calendar, MobileTrans.UI.TransferContentState.Updating);
						transUI.SetContentState (MobileTrans.UI.TransferContent.App, MobileTrans.UI.TransferContentState.Updating);
						transUI.SetContentState (MobileTrans.UI.TransferContent.CallHistory, MobileTrans.UI.TransferContentState.Updating);
						transUI.SetContentState (MobileTrans.UI.TransferContent.Message, MobileTrans.UI.TransferContentState.Updating);
						transUI.SetContentState (MobileTrans.UI.TransferContent.Photo, MobileTrans.UI.TransferContentState.Updating);
						transUI.SetContentState (MobileTrans.UI.TransferContent.Music, MobileTrans.UI.TransferContentState.Updating);
						transUI.SetContentState (MobileTrans.UI.TransferContent.Video, MobileTrans.UI.TransferContentState.Updating);
					});
					TransferItemList tItemInfo = getTransferItemListByDevice (Device);
					if (tItemInfo == null)
						return;

					tItemInfo.LoadStatisticsInfo (forceReload);
				}
			}
		}

		/// <summary>
		/// Same flow limited to the Music row; the reload flag passed on is always false, so
		/// forceReload has no effect here.
		/// </summary>
		public void LoadMusicStatisticsInfo (IMobileDevice device, bool forceReload)
		{
			using (var pool = new NSAutoreleasePool ()) {
				IMobileDevice currentDevice = this.device;
				if (currentDevice != null && currentDevice.IsOnline) {
					InvokeOnMainThread (() => {
						transUI.SetContentState (MobileTrans.UI.TransferContent.Music, MobileTrans.UI.TransferContentState.Updating);
					});
					TransferItemList tItemInfo = getTransferItemListByDevice (Device);
					if (tItemInfo != null)
						tItemInfo.LoadMusicStatisticsInfo (false);
				}
			}
		}

		/// <summary>
		/// Matches by reference; returns null for a null device or one never assigned as source.
		/// </summary>
		public TransferItemList getTransferItemListByDevice (IMobileDevice pdevice)
		{
			TransferItemList tItem = null;
			if (pdevice == null)
				return tItem;
			lock (iTemLoadListLock) {
				foreach (TransferItemList tInfo in transferItemInfoList) {
					if (tInfo.Device == pdevice) {
						tItem = tInfo;
						break;
					}
				}
			}
			return tItem;
		}

		/// <summary>
		/// Clears all eight rows to NotSet. With forced, the statistics of both source and
		/// destination are also reset inside the same main-thread block. Because InvokeOnMainThread
		/// waits, both are done when this returns.
		/// </summary>
		public void ResetStatisticsInfo (bool forced)
		{
			InvokeOnMainThread (() => {
				transUI.SetContentState (MobileTrans.UI.TransferContent.Contact, MobileTrans.UI.TransferContentState.NotSet);
				transUI.SetContentState (MobileTrans.UI.TransferContent.Calendar, MobileTrans.UI.TransferContentState.NotSet);
				transUI.SetContentState (MobileTrans.UI.TransferContent.App, MobileTrans.UI.TransferContentState.NotSet);
				transUI.SetContentState (MobileTrans.UI.TransferContent.CallHistory, MobileTrans.UI.TransferContentState.NotSet);
				transUI.SetContentState (MobileTrans.UI.TransferContent.Message, MobileTrans.UI.TransferContentState.NotSet);
				transUI.SetContentState (MobileTrans.UI.TransferContent.Photo, MobileTrans.UI.TransferContentState.NotSet);
				transUI.SetContentState (MobileTrans.UI.TransferContent.Music, MobileTrans.UI.TransferContentState.NotSet);
				transUI.SetContentState (MobileTrans.UI.TransferContent.Video, MobileTrans.UI.TransferContentState.NotSet);

				if (forced) {
					TransferItemList tItemInfo = getTransferItemListByDevice (device);
					if (tItemInfo != null) {
						tItemInfo.Reset ();
					}
					TransferItemList tOpItemInfo = getTransferItemListByDevice (oppositeDevice);
					if (tOpItemInfo != null) {
						tOpItemInfo.Reset ();
					}
				}
			});
		}

		/// <summary>
		/// Stores the check state on the source's list, which HaveCopy and GetTransferParam read;
		/// ignored when the source has no list.
		/// </summary>
		public void SetTransferContentChecked (MobileTrans.UI.TransferContent content, bool bChecked)
		{
			TransferItemList tInfo = getTransferItemListByDevice (device);
			if (tInfo != null) {
				tInfo.SetTransferContentChecked (content, bChecked);
			}
		}
	}
	#endregion
}
