/*
 * Holds the events that belong to one CalendarManager, and every event created here gets that
 * manager as its owner. Add creates an event and appends it. Find returns the first event with the
 * given Id. The explicit interface members pass straight through to the base list, so interface
 * callers and typed callers see the same items. Reset empties the list and marks it
 * unsynchronized.
 */
using System;


namespace ZALRELIN.Device.iCloudBackup
{
    class CalendarEventList : DataItemList<CalendarEvent, ICalendarEvent>, ICalendarEventList
    {
        // attributes
        private SyncState syncState;
        /// <summary>
        /// Passed to every event that Add creates.
        /// </summary>
        private CalendarManager owner;

        internal CalendarEventList(CalendarManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Sets the state before clearing, so the list is already marked not synced while it is
        /// emptied.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.Nosync;
            this.ListClear();
        }

        #region IMobileSync Members

        private void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Success)
            {
                syncState = SyncState.Synchronized;
            }
        }

        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Clear; } }
        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }
        }

        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Save; } }

        #endregion

        #region ICalendarManager Members

        /// <summary>
        /// Returns the event already appended to the list, with a fresh random Id.
        /// </summary>
        public ICalendarEvent Add()
        {
            var item = new CalendarEvent(this.owner);
            this.Add(item);
            return item;
        }
        /// <summary>
        /// Both Find versions return the same object or null.
        /// </summary>
        ICalendarEvent ICalendarEventList.Find(int id)
        {
            return this.Find(id);
        }
        /// <summary>
        /// Scans in list order, so if two events share an Id the earlier one is returned. An empty
        /// list or no match gives null.
        /// </summary>
        public CalendarEvent Find(int id)
        {
            foreach(CalendarEvent item in this)
            {
                if(item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion

        #region IMobileSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ICalendarEventList Members

        /// <summary>
        /// The index goes unchanged to the base list, which handles out-of-range values.
        /// </summary>
        void ICalendarEventList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendarEvent ICalendarEventList.this[int index]
        {
            get { return base[index]; }
        }

        /// <summary>
        /// CalendarManager adds this value to the calendar list's version to get its own
        /// SyncVersion.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }

        #endregion
    }
}
