/*
 * Serialized calendar event, carrying its timing, repeat rule, account and calendar references,
 * status flags, and nested reminder and attendee records.
 */
using System;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class CalendarEventRecord : DataRecord
    {
        public int Id;
        public string Title;
        public string Description;
        public string Place;
        public DateTime StartTime;
        public DateTime EndTime;
        public DateTime RepeatUntilTime;
        public CalendarEventRepeatType Repeat;
        public int Interval;
        public string AccountName;
        public string AccountType;
        public string SyncId;
        public string Notes;
        public int CalendarId;
        public string CalendarName;
        public CalendarEventStatus Status;
        public bool HasAlarm;
        public CalendarEventVisibility Visibility;
        public double Duration;
        public string TimeZone;
        public bool AllDay;
        public CalendarEventTransparency IsTransparency;
        /// <summary>
        /// Reminders and attendees are written inside the event's own element rather than in a
        /// separate content file.
        /// </summary>
        public ReminderRecord[] Reminders;
        public AttendeeRecord[] Attendees;
        public int OriginID;
        public DateTime OriginDate;
        public int RepeatCount;
        public string Sduration;

        public string RepeatByDay;

        /// <summary>
        /// These nested types are declared inside the event record and are used here only through
        /// its Reminders and Attendees arrays. Each one carries its own Id.
        /// </summary>
        internal class ReminderRecord : DataRecord
        {
            public int Id;
            public long Minutes;
        }

        internal class AttendeeRecord : DataRecord
        {
            public int Id;
            public string Name;
            public string Email;
        }

    }
}
