/*
 * Holds the calendars of one CalendarManager and creates new calendars with that manager as owner.
 * Find scans the list for a matching Id. The explicit interface members, for removal, indexing and
 * sync version, pass through to the base list. Reset clears the items and marks the list
 * unsynchronized.
 */
using System;


namespace ZALRELIN.Device.iCloudBackup {
    class CalendarList : DataItemList<Calendar, ICalendar>, ICalendarList {
        CalendarManager owner;
        SyncState syncState;

        internal CalendarList(CalendarManager owner) {
            this.owner = owner;
        }

        /// <summary>
        /// Marks the list not synced and empties it in a single step.
        /// </summary>
        internal void Reset() {
            this.syncState = SyncState.Nosync;
            this.ListClear();
        }

        #region IMobileSync Members

        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Clear; } }
        public SyncState SyncState {
            get {
                return this.syncState;
            }
        }
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Save; } }

        #endregion
   

        #region ICalendarManager Members

        /// <summary>
        /// The new calendar has a random Id and is appended before it is returned.
        /// </summary>
        public ICalendar Add()
        {
            var item = new Calendar(this.owner);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Linear scan in list order. If Ids repeat, the first match wins. Returns null when
        /// nothing matches or the list is empty.
        /// </summary>
        public ICalendar Find(int id)
        {
            foreach(Calendar item in this)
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

        #region ICalendarList Members

        void ICalendarList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendar ICalendarList.this[int index]
        {
            get { return base[index]; }
        }

        /// <summary>
        /// Summed with the event list's value in CalendarManager.SyncVersion.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }

        #endregion
    }
}
