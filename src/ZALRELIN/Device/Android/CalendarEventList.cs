/*
 * Holds the device's calendar events as a change-tracked list. Load sends an event query, and
 * OnLoad rebuilds the list from the reply. Save sends each pending change through its own task and
 * reports the batch result to the caller. SyncState moves through Running, Saving, Successful or
 * Failed; the manager also sets it after a clear.
 */
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;


namespace ZALRELIN.Device.Android
{
	internal class CalendarEventList : DataItemList<CalendarEvent, ICalendarEvent>, ICalendarEventList
	{
		SyncState syncState = SyncState.Unknown;
		CalendarManager owner;
		internal CalendarEventList(CalendarManager owner) {
			this.owner = owner;
		}

		/// <summary>
		/// Called from the manager's Reset; empties the list and forgets the last sync result.
		/// </summary>
		internal void Reset() {
			syncState = SyncState.Unknown;
			this.ListClear();
		}
		#region IMobileListSync Members

		public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
			syncState = SyncState.Running;
			return owner.Session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("event")), OnLoad, completed, userState);
		}

		#endregion
		#region event callback functions
		internal void OnLoad(object sender, IQResponseEventArgs e) {
			if (e.State == IQResponseType.response) {
				// The reply replaces the whole list; AcceptChanges marks each loaded event as
				// unchanged so it is not saved back.
				this.ListClear();
				CalendarEventResponse response = e.GetResponse<CalendarEventResponse>();

				if (response.items != null) {
					foreach (CalendarEventNode node in response.items) {
						CalendarEvent cal = new CalendarEvent(this.owner, node);
						this.ListAdd(cal);
						cal.AcceptChanges();
					}
				}
				syncState = SyncState.Successful;
			} else {
				// On a failed reply the old items are kept.
				syncState = SyncState.Failed;
			}

		}
		#endregion
		#region IMobileWriteSync Members

		public IAsyncTask Save(SyncCompletedHandler completed, object userState) {
			return Save(completed, null, userState);
		}
		#region inner function
		public IAsyncTask Save(
			SyncCompletedHandler allCompleted, 
			SyncItemCompletedHandler itemCompleted, 
			object userState) {
			syncState = SyncState.Saving;
			MultiIQQueryTask tasks = new MultiIQQueryTask(owner.Session, OnSaveItems, allCompleted, userState);
			// Each change is sent and waited for one at a time before the next (a reply may move
			// the origin id that a later event's packet carries); the batch started after the loop
			// holds no tasks and reports completion, failed when an item failed.
			foreach (CalendarEvent item in this.GetChanges())
			{
				IQQueryTask t = item.GetSaveTask(itemCompleted, userState);
				if (t != null)
				{
					// This blocks the calling thread until the device answers. Items after a
					// failed one are still sent.
					if (!t.Start(owner.Session).WaitDone())
						tasks.SyncResult = SyncResult.Failure;
				}
			}
			tasks.Start();
			return tasks;
		}

		private void OnSaveItems(object sender, SyncCompletedEventArgs e) {
			// On failure the state stays at Saving; only success moves it on.
			if (e.Result == SyncResult.Successful) {
				syncState = SyncState.Successful;
			}
		}
		#endregion

		#endregion

		#region IMobileReadSync Members

		public MobileSyncMethods SupportSyncMethods {
			get { return MobileSyncMethods.Full | MobileSyncMethods.Incremental; }
		}

		public SyncState SyncState {
			get { return syncState; }
			internal set { syncState = value; }
		}

		#endregion

		#region IMobileSync Members

		public MobileSyncSupports SyncSupports {
			get { return MobileSyncSupports.ReadWrite; }
		}

		#endregion

		#region ICalendarEventList Members

		/// <summary>
		/// Creates the event with the manager as owner, adds it through the tracked Add, and
		/// returns it for the caller to fill in.
		/// </summary>
		public ICalendarEvent Add() {
			CalendarEvent item = new CalendarEvent(owner);
			this.Add(item);
			return item;
		}

		ICalendarEvent ICalendarEventList.Find(int id) {
			return this.Find(id);
		}

		/// <summary>
		/// Linear scan that returns the first event with that id, or null.
		/// </summary>
		public CalendarEvent Find(int id) {
			foreach (CalendarEvent item in this) 
			{
				if (item.Id == id) {
					return item;
				}
			}
			return null;
		}

		void ICalendarEventList.RemoveAt(int index) {
			base.RemoveAt(index);
		}

		ICalendarEvent ICalendarEventList.this[int index] {
			get {
				return base[index];
			}
		}

		int IMobileReadSync.SyncVersion {
			get {
				return base.SyncVersion;
			}
		}

		#endregion
	}
}
