/*
 * Represents one calendar event from a BlackBerry 10 backup as an ICalendarEvent. The owner-only
 * constructor makes an empty event with a random id and empty reminder and attendee lists. The
 * other constructor maps the fields of a BB10CalendarEventItem into the record and wraps each
 * attendee and reminder in a local item. The record's Reminders and Attendees refer to the same
 * list objects this class holds, so changes made through either side are seen by both.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
	class CalendarEvent : BaseCalendarEvent<BaseCalendarEventRecord>, ICalendarEvent
	{
        private CalendarManager owner;
        private CalendarReminderList reminders;
        private CalendarAtteneesList attendees;

		public CalendarEvent(CalendarManager owner)
		{
            this.owner = owner;
            this.reminders = new CalendarReminderList();
            this.Record.Reminders = this.reminders;
            this.attendees = new CalendarAtteneesList();
            this.Record.Attendees = this.attendees;
            // Random.Next gives a non-negative id seeded from a fresh Guid's hash. Nothing here
            // checks it against other events' ids.
            this.Record.Id = new Random(Guid.NewGuid().GetHashCode()).Next();
		}

        public CalendarEvent(CalendarManager owner, BB10CalendarEventItem eventItem)
        {
            this.owner = owner;
            this.reminders = new CalendarReminderList();
            this.attendees = new CalendarAtteneesList();
            // The lists must exist before parsing, because ParseEvent adds the wrapped attendees
            // and reminders to them.
            this.ParseEvent(eventItem);
        }

        private void ParseEvent(BB10CalendarEventItem eventItem)
        {
            this.Record.AccountName = eventItem.AccountName;
            this.Record.AccountType = eventItem.AccountType;
            this.Record.AllDay = eventItem.AllDay;
            foreach (BB10EventAttendeeItem attendee in eventItem.AttendeeArray)
            {
                CalendarAttendeeItem att = new CalendarAttendeeItem(attendee);
                this.attendees.Add(att);
            }
            this.Record.Attendees = this.attendees;
            this.Record.CalendarId = eventItem.CalendarId;
            this.Record.CalendarName = eventItem.CalendarName;
            this.Record.Description = eventItem.Description;
            this.Record.Duration = eventItem.Duration;
            this.Record.EndTime = eventItem.EndTime;
            this.Record.HasAlarm = eventItem.HasAlarm;
            // Id is set before the reminder loop below, because each reminder stores the event id
            // as its owner. Moving this line after the loop would give every reminder the record's
            // default id.
            this.Record.Id = eventItem.Id;
            this.Record.Interval = eventItem.Interval;
            this.Record.Notes = eventItem.Notes;
            this.Record.Place = eventItem.Place;
            if (eventItem.ReminderArray != null)
            {
                foreach (BB10ReminderItem remind in eventItem.ReminderArray)
                {
                    CalendarReminderItem item = new CalendarReminderItem(this.Record.Id, remind);
                    this.reminders.Add(item);
                }
            }
            this.Record.Repeat = eventItem.Repeat;
            this.Record.Reminders = this.reminders;
            this.Record.RepeatCount = eventItem.RepeatCount;
            this.Record.RepeatUtilTime = eventItem.RepeatEndTime;
            this.Record.StartTime = eventItem.StartTime;
            this.Record.Status = eventItem.Status;
            this.Record.SyncId = eventItem.SyncId;
            this.Record.TimeZone = eventItem.TimeZone;
            this.Record.Title = eventItem.Title;
            this.Record.Visibility = eventItem.Visiblility;
            this.Record.RepeatByDay = eventItem.repeatByDay;
            // A parentId of -1 means no parent is recorded, and OriginID and OriginDate then stay
            // at their record defaults. Otherwise the parent's id and date are kept.
            if (eventItem.parentId != -1)
            {
                this.Record.OriginID = eventItem.parentId;
                this.Record.OriginDate = eventItem.parentDateTime;
            }
        }

        /// <summary>
        /// Because of the as cast, this returns null if the record's Reminders has been replaced by
        /// a list of another type.
        /// </summary>
        public CalendarReminderList ReminderList
        {
            get { return this.Record.Reminders as CalendarReminderList; }
        }

        #region IMobileItemSync 成员

        /// <summary>Begins the process to save the CalendarEvent item.</summary>
        /// <param name="callback">The <see cref="T:System.EventHandler"/> delegate.</param>
        /// <param name="userState">An object reference that given by the <see cref="T:System.EventHandler"/> delegate.</param>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
