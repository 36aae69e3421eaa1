/*
 * Plain data records for one BlackBerry 10 calendar event, its reminders and its attendees.
 * CalendarDB.GetCalendarListAndEvents creates and fills them from database rows. As filled there,
 * an event holds either no reminder array or a one-element one, plus an array of the attendees
 * found for its event id.
 */
using System;

using ZALRELIN.Common;
using System.Reflection;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Reminder item
	/// </summary>
	public class BB10ReminderItem
	{
		/// <summary>
		/// Minutes before the start. CalendarDB copies it from an event's reminder value when that
		/// value is zero or more.
		/// </summary>
		[Obfuscation(Exclude = true, Feature = "rename")]
		public int Id;
		[Obfuscation(Exclude = true, Feature = "rename")]
		public int Minutes;
	}

	/// <summary>
	/// Attendee item
	/// </summary>
	public class BB10EventAttendeeItem : DataRecord
	{
		[Obfuscation(Exclude = true, Feature="rename")]
		public int Id;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string Name;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string Email;

		/// <summary>
		/// Gives the id, name and email on one line; a null Name or Email formats as empty text.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Id: {0}, Name: {1}, Email: {2}", Id, Name, Email);
		}
	}

	/// <summary>
	/// BB10 Calendar Event item customized object. It contains left some BlackBerry only datas, for example, the CalendarName, 
	/// </summary>
	public class BB10CalendarEventItem : DataRecord
	{
		#region Propertys

        //Added above version of BB10
        [Obfuscation(Exclude = true, Feature = "rename")]
        public string SyncId;

		/// <summary>
		/// Event row id from the database, also used as the key for the attendee query.
		/// </summary>
		[Obfuscation(Exclude = true, Feature="rename")]
		public int Id;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string Title;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string Description;
		[Obfuscation(Exclude = true, Feature="rename")]
		public int CalendarId;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string CalendarName;
		[Obfuscation(Exclude = true, Feature="rename")]
		public int AccountId;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string AccountName;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string AccountType;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string Place;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string TimeZone;
		/// <summary>
		/// For all-day events this is the stored start converted to local time plus one second;
		/// otherwise the stored start unchanged. Kind is Utc in both cases.
		/// </summary>
		[Obfuscation(Exclude = true, Feature="rename")]
		public DateTime StartTime;
		/// <summary>
		/// All-day events end one tick before the stored end, so a midnight end becomes
		/// 23:59:59.9999999 of the day before.
		/// </summary>
		[Obfuscation(Exclude = true, Feature="rename")]
		public DateTime EndTime;
		/// <summary>
		/// INTERVAL from the recurrence rule; stays 0 when absent or not a number.
		/// </summary>
		[Obfuscation(Exclude = true, Feature="rename")]
		public int Interval;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string Notes;
		[Obfuscation(Exclude = true, Feature="rename")]
		public CalendarEventStatus Status;
		[Obfuscation(Exclude = true, Feature="rename")]
		public bool HasAlarm;
		[Obfuscation(Exclude = true, Feature="rename")]
		public CalendarEventVisibility Visiblility;
		/// <summary>
		/// Stored end minus stored start, taken before the all-day adjustments, so an all-day event
		/// keeps its full day length.
		/// </summary>
		[Obfuscation(Exclude = true, Feature="rename")]
		public TimeSpan Duration;
		[Obfuscation(Exclude = true, Feature="rename")]
		public bool AllDay;
		/// <summary>
		/// True only for busy status 2 or 3; statuses 0 and 1 and unknown values leave it false.
		/// </summary>
		[Obfuscation(Exclude = true, Feature="rename")]
		public bool IsBusy;
		/// <summary>
		/// Raw reminder value; a negative value makes HasAlarm false and leaves ReminderArray null.
		/// </summary>
		[Obfuscation(Exclude = true, Feature="rename")]
		public int ReminderMinites;
		[Obfuscation(Exclude = true, Feature="rename")]
		public BB10ReminderItem[] ReminderArray;
		[Obfuscation(Exclude = true, Feature="rename")]
		public BB10EventAttendeeItem[] AttendeeArray;
		[Obfuscation(Exclude = true, Feature="rename")]
		public CalendarEventRepeatType Repeat;
		/// <summary>
		/// UNTIL from the rule if it parsed, else rrule_end_date for repeating events;
		/// DateTime.MinValue when neither gives a value.
		/// </summary>
		[Obfuscation(Exclude = true, Feature="rename")]
		public DateTime RepeatEndTime;
		/// <summary>
		/// COUNT from the recurrence rule; 0 when absent or not a number.
		/// </summary>
		[Obfuscation(Exclude = true, Feature="rename")]
		public int RepeatCount;

		/// <summary>
		/// Source database item of the event.
		/// </summary>
		public CalendarDB.EventDBItem EventDBItem;

		/// <summary>
		/// parent_id, used for BB10 removed event.
		/// </summary>
        [Obfuscation(Exclude = true, Feature = "rename")]
        public int parentId;

        /// <summary>
        /// Original start of the parent occurrence, converted to local time but labelled Utc; set
        /// only when parentId is not -1.
        /// </summary>
        [Obfuscation(Exclude = true, Feature = "rename")]
        public DateTime parentDateTime;

        /// <summary>
        /// Raw BYDAY text from the rule, such as MO,WE, kept unparsed.
        /// </summary>
        [Obfuscation(Exclude = true, Feature = "rename")]
        public string repeatByDay;

		#endregion

		public override string ToString()
        {
            return string.Format("Id:{0}, CalendarId:{1}, Title:{2}, Place:{3}, Notes:{4}",
                Id, CalendarId, Title, Place, Notes);
        }

	}
}
