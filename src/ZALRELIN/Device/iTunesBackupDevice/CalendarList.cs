/*
 * Holds the calendars of one CalendarManager as a read-only sync list. Like the event list, it
 * hands loads to the manager and reports the manager's sync state, so the calendar database parse
 * fills it in the same load as the events.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The calendars of one manager, which loads them.
    /// </summary>
    class CalendarList : DataItemList<Calendar, ICalendar>, ICalendarList
    {
        /// <summary>
        /// The manager shared with each calendar this list creates.
        /// </summary>
        CalendarManager owner;

        internal CalendarList(CalendarManager owner)
        {
            this.owner = owner;
        }

        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.None; } }
        public SyncState SyncState { get { return owner.SyncState; } }
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Read; } }

        /// <summary>
        /// Appends a new calendar owned by the same manager and returns it for the caller to fill
        /// in.
        /// </summary>
        public ICalendar Add()
        {
            Calendar item = new Calendar(this.owner);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Returns the first calendar with a matching Id, scanning in list order, or null when no
        /// calendar matches.
        /// </summary>
        public ICalendar Find(int id)
        {
            foreach (Calendar item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Loading the calendars reloads the events too, because the manager's worker clears and
        /// refills both lists.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return owner.Load(completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// These explicit interface members expose the base list's removal and indexing under
        /// ICalendarList.
        /// </summary>
        void ICalendarList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendar ICalendarList.this[int index]
        {
            get { return base[index]; }
        }
    }
}
