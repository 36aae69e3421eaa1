using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A calendar of the backup; the calendar database parse fills its record.
    /// </summary>
    class Calendar : BaseCalendar<BaseCalendarRecord>, ICalendar
    {
        CalendarManager owner;

        public Calendar(CalendarManager owner)
        {
            this.owner = owner;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }
    }
}
