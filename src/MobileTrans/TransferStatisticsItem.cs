/*
 * Counts the contacts, messages, calendar events, call logs, apps, photos, music and videos on a
 * device for a transfer screen. The base class holds the source device, a load state and a count;
 * each subclass names its data kind, picks the device manager that reads it and decides how to
 * count. LoadStat switches to the device, then LoadSourceStat either counts already loaded data at
 * once or starts an asynchronous load whose completion callback ends in OnStatLoad, which stores
 * the count, marks the item Loaded and raises itemLoaded. When LoadSourceStat starts nothing, the
 * subclass marks the item Loaded itself. The music and video items also pass iOS media database
 * error codes out through dbErrored.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using SyncCapacitabilities = ZALRELIN.Device.MobileSyncSupports;

namespace MobileTrans
{

	// Class represents data passed to the iTunesDBErrorHandler event.
	public class iTunesDBErrorEventArgs : EventArgs
	{
		// Object that holds the error data.
		private IMobileDevice destDevice;
		/// <summary>
		/// The error code from a completed media load; only nonzero codes are sent out.
		/// </summary>
		private int errorCode;
		/// <summary>
		/// True when raised by the music item and false when raised by the video item.
		/// </summary>
		private bool showErrorForm;

		//构造数据的方法
		public iTunesDBErrorEventArgs (IMobileDevice dstDevice, int error, bool showForm)
		{
			destDevice = dstDevice;
			errorCode = error;
			showErrorForm = showForm;
		}

		public IMobileDevice DestDevice {
			get { return destDevice; }
		}

		public int ErrorCode {
			get { return errorCode; }
		}

		public bool ShowErrorForm {
			get { return showErrorForm; }
		}
	}


  


    /// <summary>
    /// 从设备中加载数据状态值传输的类
    /// </summary>
    public class TransferStatisticsItem
    {
        
		

		private string title;
		private int totalCount;
		private UpdateState itemUpdateState;
		/// <summary>
		/// The device whose data is counted; replaced only by LoadStat, and subclasses null-check
		/// it before reading managers.
		/// </summary>
		protected IMobileDevice device = null;
		/// <summary>
		/// The most recent asynchronous load; CancelTask and the SMS thread loop clear this
		/// reference.
		/// </summary>
		protected IAsyncTask loadTask = null;
		protected string errorText;//iOS设备加载或者传输出错原因
		/// <summary>
		/// Makes dbErrored fire once per item object; Reset does not clear it, so later errors on
		/// the same item are not raised again.
		/// </summary>
		protected bool iOSMediaDBErrorShowed;
		/// <summary>
		/// Set by the music and video items from the completed load's ErrorCode; zero means no
		/// error.
		/// </summary>
		protected int iOSMediaDBError;


        #region 事件

        // Event to notify about item load completion.
        public event EventHandler itemLoaded;
		public event iTunesDBErrorHandler dbErrored;
        #endregion

        public TransferStatisticsItem()
        {
			itemLoaded = null;
			dbErrored = null;

            // TotalCount = 0 here goes through the property setter, and the state is set on the
            // field, so no load event fires during construction.
            Reset();
        }

		public void CancelTask(){
			IAsyncTask task = loadTask;
			if (task!=null) {
				loadTask = null;
			}
		}

		/// <summary>
		/// Sets the state on the field rather than the property, so OnStatusChanged is not
		/// triggered and itemLoaded is not raised.
		/// </summary>
		public void Reset ()
		{
			TotalCount = 0;
			itemUpdateState = UpdateState.None;
			SaveChecked = true;
		}


		/// <summary>
		/// Called by the TotalCount getter whenever the stored count is zero or less; the base does
		/// nothing, overriding subclasses recount only once the item is Loaded.
		/// </summary>
		public virtual void ReacquireTotalCount ()
		{
		}

		/// <summary>
		/// A zero mask passes the capability test in LoadSourceStat for any device; the base
		/// ItemManager is null, so a base item still never starts a load.
		/// </summary>
		public virtual DeviceCapacitabilities ItemCapacity {
			get { return (DeviceCapacitabilities)0; }
		}

		public virtual IMobileReadSync ItemManager {
			get { return null; }
		}

		/// <summary>
		/// Resets count, error and state only when the device changes; the same device keeps them,
		/// so a repeated call can reuse data already loaded.
		/// </summary>
		public virtual void LoadStat (IMobileDevice sourceDevice, bool forceReload)
		{
			if (sourceDevice != device) {
				TotalCount = 0;
				errorText = null;
				device = sourceDevice;
				itemUpdateState = UpdateState.None;
			}
		}

		/// <summary>
		/// True means the count was produced right away or will arrive through a completion
		/// callback; false, including on an exception, means nothing will call back and the caller
		/// must mark the item Loaded itself.
		/// </summary>
		protected virtual bool LoadSourceStat (bool forceReload)
		{
			IMobileReadSync reader = ItemManager;
			bool sendingQuery = false;
			UpdateState prevState = itemUpdateState;
			try {
				// All four must hold: a reader, a device, every capability bit of ItemCapacity
				// present on the device, and Load support on the reader.
				if (reader != null && device != null && (device.Capacitabilities & ItemCapacity)==ItemCapacity && (reader.SyncSupports & SyncCapacitabilities.Load) == SyncCapacitabilities.Load) {
					
					sendingQuery = true;

					IMobileStatistics statItem = reader as IMobileStatistics;
					if (!forceReload) {
						// Already loaded data is counted synchronously on the calling thread: a
						// plain reader that reached LoadComplete, or a statistics reader whose
						// statistics are not dirtied.
						if (((statItem==null && reader.SyncState == SyncState.LoadComplete || (statItem!=null && !statItem.StatItem.IsDirtied)))) {
							Console.WriteLine ("LoadSourceStat OnStatLoad [{0}] sourceManager.SyncState:[{1}] device:[{2}]+++++", 
							                   reader.GetType().Name, reader.SyncState, device.DeviceInfo.DisplayName);
							OnStatLoad(reader);
							return sendingQuery;
						}
					}

					// Skips starting a second load while this item or the reader is already
					// loading, yet still reports true. Locked: the statistics are loaded from several
					// threads at once, and two loads of one list would mix their items.
					lock (this) if (itemUpdateState != UpdateState.Loading && 
					    reader.SyncState != SyncState.Loading &&
					    sendingQuery) {

						Console.WriteLine ("LoadSourceStat [{0}] sourceManager.SyncState:[{1}] device:[{2}]+++++", 
						                   reader.GetType().Name, reader.SyncState, device.DeviceInfo.DisplayName);
						// Set inside the lock before the load starts, so a concurrent call sees
						// Loading and skips.
						itemUpdateState = UpdateState.Loading;


						// With a statistics reader a forced reload first refreshes the statistics
						// and then, in OnForceLoadStatInner, runs a full load; a plain reader
						// always gets a full load and forceReload makes no difference.
						if(statItem!=null){
							if(forceReload){
								loadTask = statItem.LoadStat(new SyncCompletedHandler(OnForceLoadStatInner),reader);
							}else{
								loadTask = statItem.LoadStat(new SyncCompletedHandler(OnLoadStatInner),reader);
							}
						}else{
							loadTask = reader.Load (new SyncCompletedHandler (OnLoadStatInner), reader);
						}
					}
					// Returns true even when the lock skipped the load because one is already in
					// progress.
					return sendingQuery;
				} else {
					// Falls through to return false, so the subclass marks the item Loaded with
					// its current count.
					Console.WriteLine ("Load Failed.LoadSourceStat:{0},device:{1}",reader,device);
				}
			} catch {
				Console.WriteLine ("Load exception.LoadSourceStat:{0},device:{1}",reader,device);
				// Restores the state from before this call so a failed start does not leave the
				// item stuck in Loading.
				itemUpdateState = prevState;
				sendingQuery = false;
			}
				
			return sendingQuery;
		}
	

		/// <summary>
		/// Ignores the statistics result, starts a full Load on the current manager and blocks the
		/// callback thread until it finishes; the count then comes from OnLoadStatInner, with the
		/// manager passed as user state for OnLoadStat to cast back.
		/// </summary>
		protected void OnForceLoadStatInner(Object sender, SyncCompletedEventArgs e)
		{
			IMobileReadSync syncManager = ItemManager;
			if (syncManager!=null) {
				IAsyncTask task =syncManager.Load (new SyncCompletedHandler(OnLoadStatInner),syncManager);
				loadTask = task;
				task.WaitDone();
			}
		}

        // Notifies us when the device data has been read to get the statistics.
		private void OnLoadStatInner(Object sender, SyncCompletedEventArgs e)
        {
			// The autorelease pool frees Objective-C objects autoreleased while counting when the
			// block ends; a cancelled load skips counting, so the state stays Loading and
			// itemLoaded is not raised.
			Console.WriteLine ("OnLoadStatInner device:{0}", device);
			using (new MonoMac.Foundation.NSAutoreleasePool()) {
				if (!e.Cancelled) {
					OnLoadStat (sender, e);
				}
	        }
		}

		/// <summary>
		/// The user state is the reader handed to the load call; counting is skipped when the item
		/// has no device.
		/// </summary>
		private void OnLoadStat(Object sender, SyncCompletedEventArgs e){
			if(device !=null){
				IMobileReadSync syncManager = (IMobileReadSync)e.UserState;
				if (syncManager != null) {
					OnStatLoad (syncManager);
					OnCheckMediaDBD (syncManager, e);
				}
			}
		}

		/// <summary>
		/// Runs after OnStatLoad so overrides see the completed load's error code; the base ignores
		/// it.
		/// </summary>
		protected virtual void OnCheckMediaDBD(IMobileReadSync sourceManager, SyncCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Sets the field, not the property, so OnStatusChanged is not triggered; each subclass
		/// calls OnFinishedLoad itself after this.
		/// </summary>
		protected virtual void OnStatLoad(IMobileReadSync sourceManager)
		{
			itemUpdateState = UpdateState.Loaded;
		}

		/// <summary>
		/// Raises itemLoaded only in the Loaded state; the log line reads device, so a device must
		/// be set.
		/// </summary>
		protected void OnFinishedLoad(){
			Console.WriteLine ("OnFinishedLoad [{0}] sourceState [{1}] device[{2}]+++++",title,itemUpdateState, device.DeviceInfo.DisplayName);
			if (itemUpdateState == UpdateState.Loaded) {
				if(itemLoaded !=null) {
					itemLoaded(this, EventArgs.Empty);
					return;
				}
			}
		}

		protected void OnStatusChanged(EventArgs e) {
			OnFinishedLoad ();
		}


		/// <summary>
		/// Raises dbErrored only the first time a nonzero code is seen, yet returns true on every
		/// call while the code is nonzero: code 5 raises the event and returns true, a second call
		/// returns true silently.
		/// </summary>
		protected bool CheckMediaDBDrror(IMobileDevice destDevice, bool showErrorForm){
			if (iOSMediaDBError != 0 && !iOSMediaDBErrorShowed) {
				iOSMediaDBErrorShowed = true;
				if (dbErrored != null) {
					dbErrored (this, new iTunesDBErrorEventArgs (destDevice, iOSMediaDBError, showErrorForm));
				}
			}
			return iOSMediaDBError != 0;
		}

		[System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable (false)]
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				if (value != title)
				{
					title = value;
				}
			}
		}

		// Delayed Loaded status of the item.
		[System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable (false)]
		public UpdateState ItemUpdateState
		{
			get
			{
				return itemUpdateState;
			}
			// Only a real change calls OnStatusChanged and thus OnFinishedLoad; assigning Loaded
			// when already Loaded raises nothing, which is why callers also call OnFinishedLoad
			// directly.
			set
			{
				if (value != itemUpdateState)
				{
					itemUpdateState = value;
					OnStatusChanged(EventArgs.Empty);
				}
			}
		}

		// Count of items.
		[System.ComponentModel.Browsable (false)]
		[System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public int TotalCount
		{
			get
			{
				// A stored count of zero or less triggers a recount, so reading an empty Loaded
				// item queries the device on every read.
				if (totalCount <= 0) {
					ReacquireTotalCount ();
				}
				return totalCount;
			}
			set
			{
				totalCount = value;
			}
		}

		[System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable (false)]
		public string ErrorText
		{
			get { return errorText; }
			set
			{
				if (value != errorText)
				{
					errorText = value;
				}
			}
		}

		[System.ComponentModel.Browsable (false)]
		public bool IsLoaded {
			get { return itemUpdateState == UpdateState.Loaded; }
		}

		public bool SaveChecked { get; set; }
    }

	/// <summary>
	/// 通讯录传输统计值
	/// </summary>
	public class ContactStatisticsItem : TransferStatisticsItem 
	{
		public ContactStatisticsItem () 
		{
			Title = "Contacts";
		}

		public override DeviceCapacitabilities ItemCapacity {
			get { return DeviceCapacitabilities.Contacts; }
		}

		public override IMobileReadSync ItemManager {
			get {
				if (device != null) {
					return device.ContactManager;
				}
				return null;
			}
		}

		public override void LoadStat (IMobileDevice sourceDevice, bool forceReload)
		{
			// No manager check here; LoadSourceStat's null reader test sends a missing contact
			// manager down the false path.
			base.LoadStat (sourceDevice,forceReload);
			//请注意 在LoadSourceStat return true 和 在以下方法中 Finish Load是需要提交到UI线程的
			if(!LoadSourceStat (forceReload)){
				// No callback will come, so the item is marked Loaded with its current count (0
				// after a device switch) so listeners are not left waiting.
				this.ItemUpdateState = UpdateState.Loaded;
				this.OnFinishedLoad ();
			}
		}
		
		/// <summary>
		/// Any exception while reading the contact list leaves a count of zero rather than failing
		/// the load.
		/// </summary>
		protected override void OnStatLoad(IMobileReadSync sourceManager)
		{
			try {
				if (device !=null) {
					TotalCount = device.ContactManager.Contacts.Count;
				} else if (sourceManager !=null) {
					TotalCount = (sourceManager as IContactManager).Contacts.Count;
				}
			} catch {
				TotalCount = 0;
			} 
			base.OnStatLoad (sourceManager);
			Console.WriteLine("OnStatLoad Contact count {0} +++++", this.TotalCount);
			this.OnFinishedLoad ();
		}
	}

	/// <summary>
	/// 短信传输状态
	/// </summary>
	public class SmsStatisticsItem : TransferStatisticsItem
	{
		public SmsStatisticsItem () 
		{
			Title = "Text messages";
		}

		public override DeviceCapacitabilities ItemCapacity {
			get { return DeviceCapacitabilities.SMS; }
		}

		public override IMobileReadSync ItemManager {
			get {
				if (device != null && device.SmsManager !=null) {
					return device.SmsManager.Threads;
				}
				return null;
			}
		}
		public override void LoadStat (IMobileDevice sourceDevice, bool forceReload)
		{
			base.LoadStat (sourceDevice, forceReload);
			// A device without an SMS manager is marked Loaded at once without calling
			// LoadSourceStat.
			if (sourceDevice.SmsManager !=null) {
				//请注意 在LoadSourceStat return true 和 在以下方法中 Finish Load是需要提交到UI线程的
				if(!LoadSourceStat (forceReload)){
					this.ItemUpdateState = UpdateState.Loaded;
					this.OnFinishedLoad ();
				}
			} else {
				this.ItemUpdateState = UpdateState.Loaded;
				this.OnFinishedLoad ();
			}
		}
		/// <summary>
		/// Without a statistics reader, every thread whose items are not loaded or were cancelled
		/// is loaded one by one, blocking on each, before SMSCount is read.
		/// </summary>
		protected override void OnStatLoad (IMobileReadSync sourceManager)
		{
			if (device == null) {
				return;
			}
			IMobileStatistics statItem = device.SmsManager.Threads as IMobileStatistics;
			 
			if (statItem==null) {
				// Copies the threads into an array first so the thread collection is not
				// enumerated while the item loads run.
				ISmsThread[] threads = new ISmsThread[device.SmsManager.Threads.Count];
				device.SmsManager.Threads.CopyTo (threads, 0);
				foreach (ISmsThread aSmsThread in threads) {
					if (aSmsThread.Items.SyncState == SyncState.NotLoaded || aSmsThread.Items.SyncState == SyncState.Cancelled) {
						IAsyncTask task = aSmsThread.Items.Load (null, null);
						if (task != null) {
							loadTask = task;
							task.WaitDone ();
							loadTask = null;
							// Rechecked after each blocking wait in case the item lost its device
							// meanwhile.
							if(device == null) return;
						}
					}
				}
			}
			if (statItem!=null) {
				// A statistics reader supplies the count directly, so no thread items are loaded.
				TotalCount = statItem.StatItem.Count;
			} else {
				TotalCount = device.SmsManager.SMSCount;
			}
			base.OnStatLoad (sourceManager);
			Console.WriteLine("OnStatLoad Sms count {0} +++++", this.TotalCount);
			this.OnFinishedLoad ();
		}
	}

	/// <summary>
	/// 日历传输状态统计值
	/// </summary>
	public class CalendarStatisticsItem : TransferStatisticsItem
	{
		public CalendarStatisticsItem () 
		{
			Title = "Calendar";
		}

		public override DeviceCapacitabilities ItemCapacity {
			get { return DeviceCapacitabilities.Calendar; }
		}

		public override IMobileReadSync ItemManager {
			get {
				if (device != null) {
					return device.CalendarManager;
				}
				return null;
			}
		}
		public override void LoadStat (IMobileDevice sourceDevice, bool forceReload)
		{
			base.LoadStat (sourceDevice, forceReload);
			if (sourceDevice.CalendarManager !=null) {
				//请注意 在LoadSourceStat return true 和 在以下方法中 Finish Load是需要提交到UI线程的
				if(!LoadSourceStat (forceReload)){
					this.ItemUpdateState = UpdateState.Loaded;
					this.OnFinishedLoad ();
				}
			} else {
				this.ItemUpdateState = UpdateState.Loaded;
				this.OnFinishedLoad ();
			}
		}
		protected override void OnStatLoad(IMobileReadSync sourceManager)
		{
			try {
				if (device !=null) {
					// A missing manager or event list keeps the previous count instead of setting
					// zero.
					if (device.CalendarManager !=null && device.CalendarManager.Events !=null) {
						TotalCount = device.CalendarManager.Events.Count;
					}
				} else if (sourceManager !=null) {
					TotalCount = (sourceManager as ICalendarManager).Events.Count;
				}
				
			} catch {
				TotalCount = 0;
			}
			base.OnStatLoad (sourceManager);

			Console.WriteLine("OnStatLoad Calendar count {0} +++++", this.TotalCount);
			this.OnFinishedLoad ();
		}
	}

	/// <summary>
	/// 通话记录传输状态
	/// </summary>
	public class CalllogStatisticsItem : TransferStatisticsItem
	{
		public CalllogStatisticsItem () 
		{
			Title = "Call logs";
		}

		public override DeviceCapacitabilities ItemCapacity {
			get { return DeviceCapacitabilities.CallHistory; }
		}

		public override IMobileReadSync ItemManager {
			get {
				if (device != null && device.CallManager !=null) {
					return device.CallManager.CallLog;
				}
				return null;
			}
		}

		public override void LoadStat (IMobileDevice sourceDevice, bool forceReload)
		{
			base.LoadStat (sourceDevice, forceReload);
			if (sourceDevice.CallManager !=null) {
				//请注意 在LoadSourceStat return true 和 在以下方法中 Finish Load是需要提交到UI线程的
				if(!LoadSourceStat (forceReload)){
					this.ItemUpdateState = UpdateState.Loaded;
					this.OnFinishedLoad ();
				}
			} else {
				this.ItemUpdateState = UpdateState.Loaded;
				this.OnFinishedLoad ();
			}
		}
		protected override void OnStatLoad(IMobileReadSync sourceManager)
		{
			// Without a call manager the previous count is kept.
			if (device != null && device.CallManager !=null ) {
				TotalCount = device.CallManager.CallLog.Count;
			}
			base.OnStatLoad (sourceManager);
			Console.WriteLine("OnStatLoad Call count {0} +++++", this.TotalCount);
			this.OnFinishedLoad ();
		}

		public override void ReacquireTotalCount ()
		{
			//在Transfer状态中如果Itemstatus是loaded 说明完成了
			if (device != null && device.CallManager !=null && ItemUpdateState == UpdateState.Loaded) {
				TotalCount = device.CallManager.CallLog.Count;
			}
		}
	}

	/// <summary>
	/// Apps状态
	/// </summary>
	public class AppStatisticsItem : TransferStatisticsItem
	{
		public AppStatisticsItem () 
		{
			Title = "Apps";
		}

		public override DeviceCapacitabilities ItemCapacity {
			get { return DeviceCapacitabilities.Apps; }
		}

		public override IMobileReadSync ItemManager {
			get {
				if (device != null && device.AppManager !=null) {
					return device.AppManager.Applications;
				}
				return null;
			}
		}

		/// <summary>
		/// Counts non-system apps, leaving out the one whose package name matches the daemon
		/// manager's, case-insensitively: three user apps including that package give 2. Without a
		/// daemon manager the name is empty, so only apps with an empty package name are left out.
		/// </summary>
		private void GetUserAppsCount(){
			int appsCount = 0;
			string packageName = string.Empty;
			if (device.DaemonManager != null) {
				packageName = device.DaemonManager.PackageName;
			}
			foreach (IDeviceAppItem app in device.AppManager.Applications) {
				if (!app.IsSystem && !string.Equals(app.PackageName,packageName,StringComparison.CurrentCultureIgnoreCase)) {
					appsCount ++;
				}
			}
			TotalCount = appsCount;
		}

		public override void LoadStat (IMobileDevice sourceDevice, bool forceReload)
		{
			base.LoadStat (sourceDevice, forceReload);
			if (sourceDevice.AppManager !=null) {
				//请注意 在LoadSourceStat return true 和 在以下方法中 Finish Load是需要提交到UI线程的
				if(!LoadSourceStat (forceReload)){
					this.ItemUpdateState = UpdateState.Loaded;
					this.OnFinishedLoad ();
				}
			} else {
				this.ItemUpdateState = UpdateState.Loaded;
				this.OnFinishedLoad ();
			}
		}
		protected override void OnStatLoad(IMobileReadSync sourceManager)
		{
			if (device != null && device.AppManager !=null) {
				GetUserAppsCount ();
			}
			base.OnStatLoad (sourceManager);
			Console.WriteLine("OnStatLoad Apps count {0} +++++", this.TotalCount);
			this.OnFinishedLoad ();
		}

		public override void ReacquireTotalCount ()
		{
			//在Transfer状态中如果Itemstatus是loaded 说明完成了
			if (device != null && device.AppManager!=null && ItemUpdateState == UpdateState.Loaded) {
				GetUserAppsCount ();
			}
		}
	}

	/// <summary>
	/// 照片传输状态
	/// </summary>
	public class PhotoStatisticsItem : TransferStatisticsItem
	{
		private int iOSPhotoDBError;
		public PhotoStatisticsItem () 
		{
			Title = "Photos";
		}

		public override DeviceCapacitabilities ItemCapacity {
			get { return DeviceCapacitabilities.Photos; }
		}

		public override IMobileReadSync ItemManager {
			get {
				if (device != null ) {
					return device.PhotoManager;
				}
				return null;
			}
		}

		public override void LoadStat (IMobileDevice sourceDevice, bool forceReload)
		{
			base.LoadStat (sourceDevice, forceReload);
			//请注意 在LoadSourceStat return true 和 在以下方法中 Finish Load是需要提交到UI线程的
			if(!LoadSourceStat (forceReload)){
				this.ItemUpdateState = UpdateState.Loaded;
				this.OnFinishedLoad ();
			}
		}
		protected override void OnStatLoad(IMobileReadSync sourceManager)
		{
			// Reached after LoadSourceStat found a non-null PhotoManager as the reader, so it
			// reads the manager without a null check.
			TotalCount = device.PhotoManager.PhotoCount;
			base.OnStatLoad (sourceManager);
			Console.WriteLine("OnStatLoad Photo count {0} +++++", this.TotalCount);
			this.OnFinishedLoad ();
		}
		protected void OnCheckMediaDBD(Object sender, SyncCompletedEventArgs e){
			iOSPhotoDBError = e.ErrorCode;
		}

		public override void ReacquireTotalCount ()
		{
			if (device != null && device.PhotoManager!=null && ItemUpdateState == UpdateState.Loaded) {
				TotalCount = device.PhotoManager.PhotoCount;
			}
		}
	}
	/// <summary>
	/// 音乐传输状态
	/// </summary>
	public class MusicStatisticsItem : TransferStatisticsItem
	{
		public MusicStatisticsItem () 
		{
			Title = "Musics";
		}

		public override DeviceCapacitabilities ItemCapacity {
			get { return DeviceCapacitabilities.Musics; }
		}

		public override IMobileReadSync ItemManager {
			get {
				if (device != null ) {
					return device.MusicManager;
				}
				return null;
			}
		}

		public override void LoadStat (IMobileDevice sourceDevice, bool forceReload)
		{
			base.LoadStat (sourceDevice, forceReload);
			//请注意 在LoadSourceStat return true 和 在以下方法中 Finish Load是需要提交到UI线程的
			if(!LoadSourceStat (forceReload)){
				this.ItemUpdateState = UpdateState.Loaded;
				this.OnFinishedLoad ();
			}
		}
		protected override void OnStatLoad(IMobileReadSync sourceManager)
		{
			if (device != null) {
				TotalCount = device.MusicManager.Musics.Count;
			}
			base.OnStatLoad (sourceManager);
			Console.WriteLine("OnStatLoad Music count {0} +++++", this.TotalCount);
			this.OnFinishedLoad ();
		}
		protected override void OnCheckMediaDBD(IMobileReadSync sourceManager, SyncCompletedEventArgs e)
		{
			base.OnCheckMediaDBD (sourceManager, e);
			// Only Apple devices record the error code; the error form flag is true for music.
			if (device.DeviceInfo.OSPlatform == MobilePlatformID.Apple) {
				this.iOSMediaDBError = e.ErrorCode;
				CheckMediaDBDrror (device, true);
			}
		}

		public override void ReacquireTotalCount ()
		{
			if (device != null && device.MusicManager!=null && ItemUpdateState == UpdateState.Loaded) {
				TotalCount = device.MusicManager.Musics.Count;
			}
		}
	}

	/// <summary>
	/// 视频传输状态
	/// </summary>
	public class VideoStatisticsItem : TransferStatisticsItem
	{
		public VideoStatisticsItem () 
		{
			Title = "Videos";
		}

		public override DeviceCapacitabilities ItemCapacity {
			get { return DeviceCapacitabilities.Video; }
		}

		public override IMobileReadSync ItemManager {
			get {
				if (device != null ) {
					return device.VideoManager;
				}
				return null;
			}
		}

		public override void LoadStat (IMobileDevice sourceDevice, bool forceReload)
		{
			base.LoadStat (sourceDevice, forceReload);
			//请注意 在LoadSourceStat return true 和 在以下方法中 Finish Load是需要提交到UI线程的
			if(!LoadSourceStat (forceReload)){
				this.ItemUpdateState = UpdateState.Loaded;
				this.OnFinishedLoad ();
			}
		}
		protected override void OnStatLoad(IMobileReadSync sourceManager)
		{
			TotalCount = device.VideoManager.VideoCount;
			base.OnStatLoad (sourceManager);
			Console.WriteLine("OnStatLoad Video count {0} +++++", this.TotalCount);
			this.OnFinishedLoad ();
		}
		protected override void OnCheckMediaDBD(IMobileReadSync sourceManager, SyncCompletedEventArgs e)
		{
			base.OnCheckMediaDBD (sourceManager, e);
			// Same check as the music item, but the event asks for no error form.
			if (device.DeviceInfo.OSPlatform == MobilePlatformID.Apple) {
				this.iOSMediaDBError = e.ErrorCode;
				CheckMediaDBDrror (device, false);
			}
		}

		public override void ReacquireTotalCount ()
		{
			if (device != null && device.VideoManager!=null && ItemUpdateState == UpdateState.Loaded) {
				TotalCount = device.VideoManager.VideoCount;
			}
		}
	}
}
