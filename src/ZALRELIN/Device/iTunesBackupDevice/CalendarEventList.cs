/*
 * Holds the calendar events of one CalendarManager as a read-only sync list. Loading is handed to
 * the manager, whose worker clears and refills this list together with the calendar list. The
 * list's sync state is read from the manager, so the event list and the calendar list report the
 * same state.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The calendar events of one manager, which loads them.
    /// </summary>
    class CalendarEventList : DataItemList<CalendarEvent, ICalendarEvent>, ICalendarEventList
    {
        /// <summary>
        /// The manager shared with every event this list creates; it also supplies the load and the
        /// sync state.
        /// </summary>
        CalendarManager owner;

        internal CalendarEventList(CalendarManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Reports no sync methods and read-only support, since the events come from a backup
        /// database.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.None; } }
        public SyncState SyncState { get { return owner.SyncState; } }
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Read; } }

        /// <summary>
        /// Creates an event tied to the same manager and appends it through the base list's Add;
        /// the caller fills in the returned item.
        /// </summary>
        public ICalendarEvent Add()
        {
            CalendarEvent item = new CalendarEvent(this.owner);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Linear scan in list order that returns the first event whose Id matches, or null when
        /// none does; with duplicate ids only the earliest one is found.
        /// </summary>
        public ICalendarEvent Find(int id)
        {
            foreach (CalendarEvent item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Starts the manager's load, which reloads the calendars as well as the events; the
        /// returned task is the manager's.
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
        /// These explicit interface members pass straight to the base list, so callers holding
        /// ICalendarEventList see the same items.
        /// </summary>
        void ICalendarEventList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendarEvent ICalendarEventList.this[int index]
        {
            get { return base[index]; }
        }
    }
}
