/*
 * Holds the device's calendars as a change-tracked list that is loaded from a calendar query and
 * saved as one batch. Unlike the event list, Save queues every changed calendar's task into a
 * single MultiIQQueryTask and starts the batch once, without waiting per item.
 */
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
	internal class CalendarList : DataItemList<Calendar, ICalendar>, ICalendarList
	{

		CalendarManager owner;
		SyncState syncState;

		internal CalendarList(CalendarManager owner) {
			this.owner = owner;
			
		}

		internal void Reset() {
			this.syncState = SyncState.Unknown;
			this.ListClear();
		}
		#region event callbac functions
		internal void OnLoad(object sender, IQResponseEventArgs e) {
			if (e.State == IQResponseType.response) {
				// The reply replaces the whole list; AcceptChanges keeps the loaded calendars from
				// counting as changes.
				this.ListClear();
				CalendarResponse response = e.GetResponse<CalendarResponse>();

				if (response.items != null) {
					foreach (CalendarNode node in response.items) {
						Calendar cal = new Calendar(this.owner, node);
						this.ListAdd(cal);
						cal.AcceptChanges();
					}
				}
				syncState = SyncState.Successful;
			} else {
				syncState = SyncState.Failed;
			}

		}
		#endregion

		public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
			syncState = SyncState.Running;
			return owner.Session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("calendar")), OnLoad, completed, userState);
			
		}

		public IAsyncTask Save(
			SyncCompletedHandler allCompleted,
			SyncItemCompletedHandler itemCompleted, 
			object userState) {
			syncState = SyncState.Saving;
			MultiIQQueryTask tasks = new MultiIQQueryTask(owner.Session, OnSaveItems, allCompleted, userState);
			// A deleted calendar the device never received reports itemCompleted during this loop,
			// before the batch starts.
			foreach (Calendar item in this.GetChanges()) {
				tasks.Add(item.GetSaveTask(itemCompleted, userState));
			}
			tasks.Start();
			return tasks;
		}

		

		//inner function
		private void OnSaveItems(object sender, SyncCompletedEventArgs e) {
			// Failure leaves the state at Saving.
			if (e.Result == SyncResult.Successful) {
				this.syncState = SyncState.Successful;
			}
		}


		public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState) {

			return Save(allCompleted, null, userState);
		}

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

		#region ICalendarList Members

		public ICalendar Add() {
			Calendar item = new Calendar(owner);
			this.Add(item);
			return item;
		}

		/// <summary>
		/// Returns the first calendar with the given id, or null. Calendars added locally carry
		/// their random id until saved.
		/// </summary>
		public ICalendar Find(int id) {
			foreach (ICalendar item in this) 
			{
				if (item.Id == id) {
					return item;
				}
			}
			return null;
		}

		#endregion

		#region ICalendarList Members

		void ICalendarList.RemoveAt(int index) {
			base.RemoveAt(index);
		}

		ICalendar ICalendarList.this[int index] {
			get {
				return base[index];
			}
		}

		int IMobileReadSync.SyncVersion{
			get{
				return base.SyncVersion;
			}
		}

		#endregion
	}
}
