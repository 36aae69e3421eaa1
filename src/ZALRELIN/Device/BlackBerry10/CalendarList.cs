using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Holds the calendars of one CalendarManager. Loading and saving are done by the manager, and
	/// the list's own Load and Save throw.
	/// </summary>
	class CalendarList : DataItemList<Calendar, ICalendar>, ICalendarList
	{
		private SyncState syncState;
		private CalendarManager owner;
		
		internal CalendarList(CalendarManager owner)
		{
			this.owner = owner;
		}

		internal void Reset()
		{
			// Marks the list unsynced before emptying it, so that no stale state is reported for
			// the empty list.
			syncState = SyncState.NotSyncedYet;
			ListClear();
		}

		#region IMobileListSync 成员

		/// <summary>支持的同步方式</summary>
		/// <returns>返回固定值：仅支持覆盖方式</returns>
		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.Replace; }
		}

		/// <summary>数据有效状态</summary>
		public SyncState SyncState
		{
			get { return this.syncState; }
		}

		/// <summary>支持的同步属性</summary>
		/// <returns>返回固定值：修改时间和设备标准ID都支持</returns>
		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.ModifiedTime | MobileSyncSupports.DeviceCanonicalId; }
		}

		#endregion

		#region ICalendarList 成员

		ICalendar ICalendarList.this[int index]
		{
			get
			{
				return base[index];
			}
		}

		/// <summary>Adds a new item.</summary>
		/// <returns>The new ICalendar instance.</returns>
		public ICalendar Add()
		{
			// New calendars are created with the same owner as the ones read from the backup.
			Calendar item = new Calendar(owner);
			this.Add(item);
			return item;
		}

		/// <summary>Finds a ICalendar instance with a Id of the device.</summary>
		/// <param name="id">The id of the Calendar.</param>
		/// <returns>A ICalendar instance if succeeded. Returns null if failed.</returns>
		public ICalendar Find(int id)
		{
			// Linear search that returns the first match, so when ids repeat the earlier item
			// wins.
			foreach (Calendar item in this)
			{
				if (item.Id == id)
					return item;
			}
			return null;
		}

		/// <summary>Actually deletes a ICalendar instancem that having been marked as removed.</summary>
		/// <param name="index">Specific index of the calendar.</param>
		void ICalendarList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		#endregion

		#region IMobileSync 成员

		/// <summary>Executes the synchronization in background thread and saves all the items in this list.</summary>
		/// <param name="allCompleted">A delegate that will be synchronization completed.</param>
		/// <param name="itemCompleted">A delegate that will be fired when each item synchronization completed.</param>
		/// <param name="userState">User-supplied information.</param>
		/// <returns></returns>
		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region IMobileReadSync 成员

		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}

		int IMobileReadSync.SyncVersion
		{
			get { return SyncVersion; }
		}

		#endregion

		#region IMobileWriteSync 成员

		public IAsyncTask Save(SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
