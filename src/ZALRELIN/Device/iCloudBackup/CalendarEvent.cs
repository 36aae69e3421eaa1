/*
 * Wraps one calendar event record. Construction creates empty reminder and attendee lists and
 * stores them in the record, so the record and this wrapper share the same list objects.
 */
using System;




namespace ZALRELIN.Device.iCloudBackup
{
    class CalendarEvent : BaseCalendarEvent<BaseCalendarEventRecord>, ICalendarEvent
    {
        CalendarManager owner;
        CalendarReminderList reminders;
        CalendarAtteneesList attendees;

        public CalendarEvent(CalendarManager owner)
        {
            this.owner = owner;
            this.reminders = new CalendarReminderList();
            this.Record.Reminders = this.reminders;
            this.attendees = new CalendarAtteneesList();
            this.Record.Attendees = this.attendees;
            // Random id from 0 up to int.MaxValue - 1, seeded from a fresh GUID's hash.
            this.Record.Id = new Random(System.Guid.NewGuid().GetHashCode()).Next();
        }

        public CalendarReminderList ReminderList
        {
            // Uses "as", so this returns null if the record's Reminders has been replaced by a
            // list of another type.
            get { return this.Record.Reminders as CalendarReminderList; }
        }

        #region ICalendarEvent Members

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
