/*
 * Loads the calendars and events of a BlackBerry 10 backup for the calendar manager of a
 * BlackBerry10Device. The constructor creates one CalendarList and one CalendarEventList, which
 * are kept for the manager's lifetime. The OnLoad override empties both lists, has the device's
 * CalendarDB read the calendars and events, and wraps each item as a Calendar or CalendarEvent
 * owned by this manager. Save and ClearAll return null rather than a task.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
	class CalendarManager : ReadSync, ICalendarManager
	{
		BlackBerry10Device device;

        private CalendarList calendarList;
        private CalendarEventList eventList;

		public CalendarManager(BlackBerry10Device device)
		{
            this.device = device;
            this.calendarList = new CalendarList(this);
            this.eventList = new CalendarEventList(this);
		}
        /// <summary>Gets a CalendarList instance for save the information about calendar.</summary>
        public ICalendarList Calendars
        {
            get
            {
                return this.calendarList;
            }
        }
        /// <summary>Gets a CalendarEventList instance for save the information about calendar event.</summary>
        public ICalendarEventList Events
        {
            get
            {
                return this.eventList;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Replace | MobileSyncMethods.Merge;
            }
        }

        // BlackBerry10 does not support save
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        // BlackBerry10 does not support Clear
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // If have loaded, update now
            this.calendarList.Clear();
            this.eventList.Clear();
            // This runs before the two loops that read the CalendarDB arrays. The device creates
            // CalendarDB once and keeps it, so every load reads through the same instance.
            this.device.CalendarDB.GetCalendarListAndEvents();
            foreach (BB10CalendarItem list in this.device.CalendarDB.BB10CalendarArray)
            {
                // Each calendar keeps the id from the backup. Calendars.Find therefore matches the
                // ids stored there.
                Calendar calendarList = new Calendar(this, list);
                this.calendarList.Add(calendarList);
            }
            foreach (BB10CalendarEventItem item in this.device.CalendarDB.BB10CalendarEventArray)
            {
                // The event's reminders are tagged with this event's id from the backup while it
                // is being built.
                CalendarEvent ev = new CalendarEvent(this, item);
                this.eventList.Add(ev);
            }

            System.Diagnostics.Trace.Flush();
            // Success is reported whatever was read; if CalendarDB throws, the exception leaves
            // OnLoad before this line is reached.
            return true;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
    }
}
