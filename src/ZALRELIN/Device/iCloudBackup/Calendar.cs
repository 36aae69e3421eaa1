/*
 * Wraps one calendar record from an iCloud backup behind ICalendar. A new calendar gets a random
 * record id, and the internal constructor replaces that record with a parsed one.
 */
using System;



using Syromex.IOSDatabase.Calendars;


#pragma warning disable 414
namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Calendar in the device
    /// </summary>
    class Calendar : BaseCalendar<BaseCalendarRecord>, ICalendar
    {
        CalendarManager owner;

        public Calendar(CalendarManager owner)
        {
            this.owner = owner;
            // Next() with no bounds returns a value from 0 up to int.MaxValue - 1. Each instance
            // seeds its Random from a fresh GUID's hash.
            this.Record.id = new Random(System.Guid.NewGuid().GetHashCode()).Next();
        }

        internal Calendar(CalendarManager owner, BaseCalendarRecord record)
            : this(owner)
        {
            // Replaces the record that got the random id, so a parsed calendar keeps the id stored
            // in its record.
            this.Record = record;
        }

        #region ICalendar Members

        public bool IsLocal { get; set; }
        public bool IsReminder { get; set; }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Copies only Id and Title. A null source leaves this calendar unchanged.
        /// </summary>
        public void Assign(ICalendar source)
        {
            if (source != null)
            {
                this.Id = source.Id;
                this.Title = source.Title;
            }
        }

        #endregion
    }
}
