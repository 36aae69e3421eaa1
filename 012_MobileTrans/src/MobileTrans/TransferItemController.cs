/*
 * Keeps one TransferItemList per source device and turns its per-kind statistics into UI states
 * and into a TransferParam for copying to the opposite device. Setting Device registers a list for
 * that device and subscribes _checkStatLoadFinish to the list's itemLoadedFinish event.
 * LoadStatisticsInfo and LoadMusicStatisticsInfo mark kinds as Loading and then ask the current
 * list to load. When a list reports completion for the source or opposite device, all eight kinds
 * are repainted on the main thread and DeviceStateLoaded fires if StatLoaded holds. Each list is
 * built with whatever transUI holds at the moment Device is set.
 */
using System;
using System.Collections.Generic;
using MonoMac.AppKit;
using MonoMac.Foundation;
using ZALRELIN.Device;
using MobileTrans.UI;
using AssemblyLoader;

namespace MobileTrans
{
	public class TransferItemController : NSObject, ITransferStatisticsSource
	{
		private IMobileDevice _device;
		private IMobileDevice _oppositeDevice;
		/// <summary>
		/// Lists are only added, never removed, and are found by reference comparison of their
		/// Device.
		/// </summary>
		private List<TransferItemList> _TransferItemLists;
		public Transface transUI;
		/// <summary>
		/// Assigned in the constructor before any list exists, so every list created by the Device
		/// setter subscribes a non-null handler.
		/// </summary>
		private EventHandler itemLoadFinishEventHandel;
				
		public TransferItemController () : base()
		{
			_TransferItemLists = new List<TransferItemList>();
			this.InitItemLoadFinishEventHandle();
		}
		
		/// <summary>
		/// Static, so it is shared by every controller instance; only the Device setter takes it,
		/// making its lookup-then-add atomic against other setters.
		/// </summary>
		private static object lockObj = new object();
		public IMobileDevice Device {
			get { return _device;}
			// _device changes even for null; a null value clears the source but keeps existing
			// lists, and a device that already has a list gets no second one.
			set { 
				_device = value;
				lock (lockObj) {
					if (value != null) {
						var temp = getTransferItemListByDevice(value);
						if (temp == null) {
							var item = new TransferItemList(value,transUI);
							item.itemLoadedFinish += itemLoadFinishEventHandel;
							_TransferItemLists.Add(item);
						}
					}
				}
			}
		}

		public IMobileDevice OppositeDevice {
			get {return _oppositeDevice;}
			set {_oppositeDevice = value;}
		}

		[System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable (false)]
		public bool StatLoaded {
			// True only when the source device's list has finished loading and the opposite device
			// exists and is online; a source with no list gives false.
			get {
				var bRes = false;
				var _isLoaded = false;
				TransferItemList item = getTransferItemListByDevice(Device);
				if (item != null) {
					_isLoaded = item.IsLoaded;
				}
				bRes = _isLoaded && isPhoneOnline();
				return bRes;
			}
		}

		[System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable (false)]
		public bool HaveCopy {
			// Evaluates the same per-kind conditions as GetTransferParam, so this is true exactly
			// when at least one of its NeedTransfer flags would be true.
			get {
				var copyOrReplace = false;
				TransferItemList item = getTransferItemListByDevice(Device);
				if (item != null && OppositeDevice != null) {
					// True if at least one checked kind with items can be received by the target
					// phone, judged by the target's capabilities only. With no target phone this
					// is false.
					copyOrReplace |= item.StApp.SaveChecked
						&& (item.StApp.TotalCount > 0)
						&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.App) == DeviceCapacitabilities.App);
					copyOrReplace |= item.StCalendar.SaveChecked
						&& (item.StCalendar.TotalCount > 0)
						&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Calendar) == DeviceCapacitabilities.Calendar);
					copyOrReplace |= item.StContact.SaveChecked && (item.StContact.TotalCount > 0)
						&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Contacts) == DeviceCapacitabilities.Contacts);
					copyOrReplace |= item.StCallLog.SaveChecked && (item.StCallLog.TotalCount > 0)
						&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Datas) == DeviceCapacitabilities.Datas);
					copyOrReplace |= item.StSMS.SaveChecked && (item.StSMS.TotalCount > 0)
						&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Messages) == DeviceCapacitabilities.Messages);
					copyOrReplace |= item.StMusic.SaveChecked && (item.StMusic.TotalCount > 0)
						&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Musics) == DeviceCapacitabilities.Musics);
					copyOrReplace |= item.StVideo.SaveChecked && (item.StVideo.TotalCount > 0)
						&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Videos) == DeviceCapacitabilities.Videos);
					copyOrReplace |= item.StPhoto.SaveChecked && (item.StPhoto.TotalCount > 0)
						&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Photos) == DeviceCapacitabilities.Photos);
				}
				return copyOrReplace;
			}
		}

		[System.ComponentModel.Browsable (false)]
		[System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool CanCopyContacts {
			// Same lookup as getTransferItemListByDevice done inline; with no list for the current
			// device, including a null device, the result is false.
			get {
				var bRes = false;
				foreach (var item in _TransferItemLists) {
					if (item.Device == _device) {
						bRes = item.CanCopyContacts;
						break;
					}
				}
				return bRes;
			}
		}

		public event EventHandler DeviceStateLoaded;
		/// <summary>
		/// Copying the delegate to a local means a handler removed between the null check and the
		/// call cannot cause a null invocation.
		/// </summary>
		void OndeviceStateLoaded(EventArgs e) {
			var eventHandle = DeviceStateLoaded;
			if (eventHandle != null) {
				eventHandle(this,e);
			}
		}
		
		/// <summary>
		/// Repaints one content kind; when the kind is supported but TSI is not yet loaded or its
		/// count is negative, the UI is left in its current state, such as Loading.
		/// </summary>
		private void SetContentUIState(DeviceCapacitabilities DC,TransferContent TC,TransferStatisticsItem TSI) {
			bool isSupported = false;
			if (Device != null) {
				if (OppositeDevice != null) {
					// Requires the DC bits in both devices; for example with DC = Photos and a
					// target lacking Photos the AND is 0, which is not Photos, so the kind shows
					// NotSupport.
					isSupported = (OppositeDevice.Capacitabilities & DC & Device.Capacitabilities & DC) == DC;
				}
				else{
					isSupported = (_device.Capacitabilities & DC) == DC;
				}
			}
			if (!isSupported) {
				transUI.SetContentState(TC, TransferContentState.NotSupport);
			}
			else if (TSI.IsLoaded && TSI.TotalCount >= 0) {
				transUI.SetContentItemCount(TC, TSI.TotalCount);
				
				transUI.SetContentState(TC, TransferContentState.Normal);
				// A kind is only enabled, and only shows its saved check, when it has items and a
				// target exists; otherwise it is shown disabled and unchecked while
				// TSI.SaveChecked is left unchanged.
				if (TSI.TotalCount > 0 && OppositeDevice != null) {
					transUI.SetContentEnable(TC, true);
					transUI.SetContentChecked(TC, TSI.SaveChecked);
				}
				else{
					transUI.SetContentEnable(TC, false);
					transUI.SetContentChecked(TC, false);
				}
			}
		}
		
		/// <summary>
		/// Runs from the main-thread callback in _checkStatLoadFinish; call logs are gated by the
		/// Datas capability.
		/// </summary>
		private void _StatisticsLoadedOnUI(EventArgs e)
		{
			if (transUI != null) {
				TransferItemList item = getTransferItemListByDevice(Device);
				if (item != null) {
					this.SetContentUIState(DeviceCapacitabilities.Contacts, TransferContent.Contact, item.StContact);
					this.SetContentUIState(DeviceCapacitabilities.Calendar, TransferContent.Calendar, item.StCalendar);
					this.SetContentUIState(DeviceCapacitabilities.App, TransferContent.App, item.StApp);
					this.SetContentUIState(DeviceCapacitabilities.Datas, TransferContent.CallLog, item.StCallLog);
					this.SetContentUIState(DeviceCapacitabilities.Messages, TransferContent.SMS, item.StSMS);
					this.SetContentUIState(DeviceCapacitabilities.Photos, TransferContent.Photo, item.StPhoto);
					this.SetContentUIState(DeviceCapacitabilities.Musics, TransferContent.Music, item.StMusic);
					this.SetContentUIState(DeviceCapacitabilities.Videos, TransferContent.Video, item.StVideo);
				}
			}
		}

		/// <summary>
		/// Calling this again replaces the stored delegate, but lists created earlier keep the
		/// handler they were subscribed with.
		/// </summary>
		public void InitItemLoadFinishEventHandle() {
			itemLoadFinishEventHandel = _checkStatLoadFinish;
		}
		private bool isPhoneOnline() {
			IMobileDevice device = OppositeDevice;
			var isOnline = (device != null) && device.IsOnline;
			return isOnline;
		}
		
		public void GARNOVODataCollectTransInfo(TransMode currentMode) {
		}

		/// <summary>
		/// Returns a default TransferParam when either device is missing or the source has no list.
		/// </summary>
		public TransferParam GetTransferParam() {
			TransferParam TP = new TransferParam();
			if (_device == null) {
				return TP;
			}
			
			if (OppositeDevice == null) {
				return TP;
			}

			TransferItemList item = getTransferItemListByDevice(Device);

			if (item == null) {
				return TP;
			}

			// Only the target's capabilities are checked here; for example SMS checked with
			// TotalCount 12 and a target with Messages gives SMSNeedTransfer true, while
			// TotalCount 0 gives false.
			var copyOrReplace = new TransferParam();
			copyOrReplace.AppNeedTransfer = item.StApp.SaveChecked
				&& (item.StApp.TotalCount > 0)
				&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.App) == DeviceCapacitabilities.App);
			copyOrReplace.CalendarNeedTransfer = item.StCalendar.SaveChecked
				&& (item.StCalendar.TotalCount > 0)
				&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Calendar) == DeviceCapacitabilities.Calendar);
			copyOrReplace.ContactNeedTransfer = item.StContact.SaveChecked && (item.StContact.TotalCount > 0)
				&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Contacts) == DeviceCapacitabilities.Contacts);
			copyOrReplace.CallLogNeedTransfer = item.StCallLog.SaveChecked && (item.StCallLog.TotalCount > 0)
				&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Datas) == DeviceCapacitabilities.Datas);
			copyOrReplace.SMSNeedTransfer = item.StSMS.SaveChecked && (item.StSMS.TotalCount > 0)
				&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Messages) == DeviceCapacitabilities.Messages);
			copyOrReplace.MusicNeedTransfer = item.StMusic.SaveChecked && (item.StMusic.TotalCount > 0)
				&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Musics) == DeviceCapacitabilities.Musics);
			copyOrReplace.VideoNeedTransfer = item.StVideo.SaveChecked && (item.StVideo.TotalCount > 0)
				&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Videos) == DeviceCapacitabilities.Videos);
			copyOrReplace.PhotoNeedTransfer = item.StPhoto.SaveChecked && (item.StPhoto.TotalCount > 0)
				&& ((OppositeDevice.Capacitabilities & DeviceCapacitabilities.Photos) == DeviceCapacitabilities.Photos);

			return copyOrReplace;
		}
		
		/// <summary>
		/// Acts on the current Device rather than the device argument and always passes false to
		/// the list; the autorelease pool covers Cocoa objects autoreleased during the call on a
		/// thread without its own pool.
		/// </summary>
		public void LoadStatisticsInfo(IMobileDevice device, bool forceReload) {
			using (new NSAutoreleasePool()) {
				IMobileDevice thisDevice = _device;
				if ((thisDevice != null) && thisDevice.IsOnline) {
					// InvokeOnMainThread waits for the block, so all kinds show Loading before the
					// list starts loading and before any completion event can repaint them.
					InvokeOnMainThread(() => {
						transUI.SetContentState(TransferContent.Contact, TransferContentState.Loading);
						transUI.SetContentState(TransferContent.SMS, TransferContentState.Loading);
						transUI.SetContentState(TransferContent.Calendar, TransferContentState.Loading);
						transUI.SetContentState(TransferContent.CallLog, TransferContentState.Loading);
						transUI.SetContentState(TransferContent.App, TransferContentState.Loading);
						transUI.SetContentState(TransferContent.Photo, TransferContentState.Loading);
						transUI.SetContentState(TransferContent.Music, TransferContentState.Loading);
						transUI.SetContentState(TransferContent.Video, TransferContentState.Loading);
					});
					TransferItemList item = getTransferItemListByDevice(Device);
					if (item == null) {
						return;
					}
					
					item.LoadStatisticsInfo(false);
				}
			}
		}
		
		/// <summary>
		/// Same pattern as LoadStatisticsInfo, limited to the music kind and its list method.
		/// </summary>
		public void LoadMusicStatisticsInfo(IMobileDevice device, bool forceReload)
		{
			using(new NSAutoreleasePool()) {
				var dev = _device;
				if (dev != null) 
				{
					if (dev.IsOnline) {
						InvokeOnMainThread(() => {
							transUI.SetContentState(TransferContent.Music, TransferContentState.Loading);
						});
						TransferItemList item = getTransferItemListByDevice(Device);
						if (item != null) {
							item.LoadMusicStatisticsInfo(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the first list whose Device is the same reference, or null for a null or
		/// unregistered device; it does not take lockObj.
		/// </summary>
		public TransferItemList getTransferItemListByDevice(IMobileDevice pdevice)
		{
			TransferItemList item = null;
			if (pdevice == null) {
				return item;
			}
			foreach (var temp in _TransferItemLists) {
				if (temp.Device == pdevice) {
					item = temp;
					break;
				}
			}
			return item;
		}
		
		/// <summary>
		/// Runs synchronously on the main thread; with forced it also resets both lists, and the
		/// opposite device only has one if it was once assigned as Device.
		/// </summary>
		public void ResetStatisticsInfo(bool forced) {
			this.InvokeOnMainThread(() => {
				transUI.SetContentState(TransferContent.Contact, TransferContentState.NotReady);
				transUI.SetContentState(TransferContent.Calendar, TransferContentState.NotReady);
				transUI.SetContentState(TransferContent.SMS, TransferContentState.NotReady);
				transUI.SetContentState(TransferContent.CallLog, TransferContentState.NotReady);
				transUI.SetContentState(TransferContent.App, TransferContentState.NotReady);
				transUI.SetContentState(TransferContent.Photo, TransferContentState.NotReady);
				transUI.SetContentState(TransferContent.Music, TransferContentState.NotReady);
				transUI.SetContentState(TransferContent.Video, TransferContentState.NotReady);
				if (forced) {
					var item = getTransferItemListByDevice(this.Device);
					if (item != null) {
						item.Reset();
					}
					var targetItem = getTransferItemListByDevice(this.OppositeDevice);
					if (targetItem != null) {
						targetItem.Reset();
					}
				}
			});
		}

		/// <summary>
		/// Forwards to the source list and does nothing when it is missing; the UI is not repainted
		/// here.
		/// </summary>
		public void SetTransferContentChecked(TransferContent content, bool bChecked) {
			TransferItemList item = getTransferItemListByDevice(Device);
			if (item != null) {
				item.SetTransferContentChecked(content, bChecked);
			}
		}

		private void _checkStatLoadFinish(object sender, EventArgs e){
			// The cast throws InvalidCastException if a list raises the event with any other
			// EventArgs type.
			TransferItemInfoLoadFinishEventArgs dvce = (TransferItemInfoLoadFinishEventArgs)e;
			// The filter runs on the raising thread, while the repaint is queued with
			// BeginInvokeOnMainThread, so Device may change before it runs; the repaint always
			// uses the current source's list, even when the event came from the opposite device.
			if ((dvce.Device != Device) && (dvce.Device != OppositeDevice)) {
				return;
			}
			this.BeginInvokeOnMainThread(() => {
				
				if (transUI != null)
				{
					_StatisticsLoadedOnUI(EventArgs.Empty);
					if (StatLoaded) {
						OndeviceStateLoaded(EventArgs.Empty);
					}
				}
			});
			
		}
	}
}
