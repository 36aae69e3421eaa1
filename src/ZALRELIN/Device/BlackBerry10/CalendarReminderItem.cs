/*
 * Wraps one calendar event reminder, a count of minutes. It is built either from a parsed
 * BB10ReminderItem, keeping its id and the owning event's id, or from minutes alone with a random
 * id and no event id set.
 */
using System;
using ZALRELIN.Device.Backup;


namespace ZALRELIN.Device.BlackBerry10
{
	class CalendarReminderItem : BaseReminder<BaseReminderRecord>, IMobileAssignable<ICalendarReminderItem>
	{
        public CalendarReminderItem(int ownerId, BB10ReminderItem reminderItem)
        {
            this.Record.id = reminderItem.Id;
            this.Record.minutes = reminderItem.Minutes;
            this.Record.calendarEventId = ownerId;
        }

		public CalendarReminderItem(long minutes)
		{
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.Record.minutes = minutes;
		}

        #region IMobileAssignable 成员

        public void Assign(ICalendarReminderItem source)
        {
            // A null source is ignored, and only Minutes is copied.
            if (source != null)
                this.Minutes = source.Minutes;
        }

        #endregion
    }
}
