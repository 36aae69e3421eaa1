/*
 * Coordinates a backup device's calendar list and event list as one sync unit. Load and Save each
 * combine the two lists' tasks in a MultiAsyncTask, and only Load updates syncState, through
 * OnLoaded. ClearAll empties both lists in memory without touching the archive. PrepareSave
 * chooses between doing nothing, loading and clearing, depending on the purpose of the coming
 * save.
 */
using ZALRELIN.Device.Backup.Serialization;
using System;

namespace ZALRELIN.Device.Backup
{
	class CalendarManager:ICalendarManager,IMobileSync
	{
		internal BackupDevice device;
		private SyncState syncState = SyncState.NotLoad;
		private CalendarList calendarList;
		private CalendarEventList calendarEventList;

		public CalendarManager(BackupDevice device)
		{
			this.device = device;
			this.calendarList = new CalendarList(this);
			this.calendarEventList = new CalendarEventList(this);
		}

		#region IMobileSync Members

		/// <summary>
		/// The state stays Loading until OnLoaded runs; the caller's completed handler is given to
		/// the combined task along with OnLoaded.
		/// </summary>
		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			this.syncState = SyncState.Loading;
			MultiAsyncTask task = new MultiAsyncTask(new SyncCompletedHandler(OnLoaded), completed, null, userState);
			task.Add(this.calendarList.GetLoadTask(null, null));
			task.Add(this.calendarEventList.GetLoadTask(null, null));
			task.Start();
			return task;
		}

		/// <summary>
		/// Any result other than Success sets Unloaded, so a later PrepareSave with UpdateExisted
		/// loads again.
		/// </summary>
		private void OnLoaded(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Success)
			{
				this.syncState = SyncState.Completed;
			}
			else
			{
				this.syncState = SyncState.Unloaded;
			}
		}

		public SyncState SyncState
		{
			get
			{
				return this.syncState;
			}
		}

		/// <summary>
		/// Sum of the two lists' versions, so 4 and 2 give 6; it rises whenever either list's
		/// version is raised.
		/// </summary>
		public int SyncVersion
		{
			get
			{
				return calendarList.SyncVersion + calendarEventList.SyncVersion;
			}
		}

		public MobileSyncSupports SyncSupports
		{
			get
			{
				return MobileSyncSupports.Load |
					MobileSyncSupports.Save;
			}
		}

		public MobileSyncMethods SupportSyncMethods
		{
			get
			{
				return MobileSyncMethods.Batch;
			}
		}

		/// <summary>
		/// Saves both lists as one combined task; syncState is left as it is.
		/// </summary>
		public IAsyncTask Save(SyncCompletedHandler completed, object userState)
		{
			MultiAsyncTask task = new MultiAsyncTask(completed, userState);
			task.Add(this.calendarList.Save((SyncCompletedHandler)null, null));
			task.Add(this.calendarEventList.Save((SyncCompletedHandler)null, null));
			bool ok = task.Start();
			return task;
		}

		/// <summary>
		/// Clears both lists only in memory and marks them loaded, then raises each list's version,
		/// which also raises SyncVersion. Nothing reaches the archive until Save runs. Returns a
		/// task that reports success.
		/// </summary>
		public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
		{
			this.calendarList.ListClear();
			this.calendarList.SyncState = SyncState.Completed;
			int calendarListSyncVersion = this.calendarList.IncVersion();

			this.calendarEventList.ListClear();
			this.calendarEventList.SyncState = SyncState.Completed;
			int calendarEventListSyncVersion = this.calendarEventList.IncVersion();

			this.syncState = SyncState.Completed;

			return new DummyAsyncTask(true, callback, userState);
		}

		/// <summary>
		/// SaveAsNewData needs no preparation. UpdateExisted loads the current data unless it is
		/// already loaded. RewriteAll starts from empty lists through ClearAll, and any other value
		/// throws.
		/// </summary>
		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			switch (purpose)
			{
				case PurposeOfPrepareSave.SaveAsNewData:
					return new DummyAsyncTask(true, completed, userState);
				case PurposeOfPrepareSave.UpdateExisted:
					if (this.SyncState == SyncState.Completed)
					{
						return new DummyAsyncTask(true, completed, userState);
					}
					else
					{
						return this.Load(completed, userState);
					}
				case PurposeOfPrepareSave.RewriteAll:
					return this.ClearAll(completed, userState);
				default:
					throw new ArgumentOutOfRangeException("Purpose");
			}
		}

		#endregion

		#region ICalendarManager Members

		public ICalendarList Calendars
		{
			get
			{
				return calendarList;
			}
		}

		public ICalendarEventList Events
		{
			get
			{
				return calendarEventList;
			}
		}

		#endregion
	}
}
