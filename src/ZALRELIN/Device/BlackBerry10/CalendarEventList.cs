using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Holds the events of one CalendarManager. Only Add, Find and RemoveAt work; Load and Save
    /// throw.
    /// </summary>
    class CalendarEventList : DataItemList<CalendarEvent, ICalendarEvent>, ICalendarEventList
    {
        private SyncState syncState;
        private CalendarManager owner;

        internal CalendarEventList(CalendarManager owner)
        {
            this.owner = owner;
        }

        internal void Reset()
        {
            // Marks the list unsynced before emptying it, matching CalendarList.Reset.
            syncState = SyncState.NotSyncedYet;
            ListClear();
        }

        private void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            // The list counts as synced only after a successful result. A failed result leaves the
            // previous state unchanged.
            if (e.Result == SyncResult.Successful)
            {
                syncState = SyncState.HasSyncedWithDevice;
            }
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
            get { return syncState; }
        }

        /// <summary>支持的同步属性</summary>
        /// <returns>返回固定值：修改时间和设备标准ID都支持</returns>
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.ModifiedTime | MobileSyncSupports.DeviceCanonicalId; }
        }

        #endregion

        #region ICalendarEventList 成员
        /// <summary>Adds a new CalendarEvent instance.</summary>
        /// <returns>The CalendarEvent instance.</returns>
		public ICalendarEvent Add()
		{
            // The new event gets a random id. Find compares ids, so a clash with a loaded event
            // returns whichever comes first.
            CalendarEvent item = new CalendarEvent(this.owner);
			this.Add(item);
			return item;
		}

        ICalendarEvent ICalendarEventList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>Finds a CalendarEvent instance with a Id of the device.</summary>
        /// <param name="id">The id of the CalendarEvent.</param>
        /// <returns>A CalendarEvent instance if succeeded. Returns null if failed.</returns>
        public CalendarEvent Find(int id)
		{
            // Linear scan that returns the first match or null.
            foreach (CalendarEvent item in this)
			{
				if (item.Id == id)
					return item;
			}
			return null;
		}

        /// <summary>Actually deletes a ICalendarEvent instancem that having been marked as removed.</summary>
        /// <param name="index">Specific index of the calEvent.</param>
        void ICalendarEventList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendarEvent ICalendarEventList.this[int index]
        {
            get
            {
                return base[index];
            }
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
