using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// An event of the backup's calendar; the calendar database parse fills its record.
    /// </summary>
    class CalendarEvent : BaseCalendarEvent<BaseCalendarEventRecord>, ICalendarEvent
    {
        CalendarManager owner;

        public CalendarEvent(CalendarManager owner)
        {
            this.owner = owner;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }
    }
}
