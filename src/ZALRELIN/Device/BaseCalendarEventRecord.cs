/*
 * Holds one calendar event as public fields, which the BlackBerry 10 CalendarEvent fills with a
 * random Id or copies from a database event item.
 */
using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// A calendar event as a device or a calendar database stores it, with its reminder and
	/// attendee lists.
	/// </summary>
	public class BaseCalendarEventRecord : DataRecord
	{
		public int Id;
		public string SyncId;
		public string Title;
		public string Description;
		public string Place;
		public DateTime StartTime;
		public DateTime EndTime;
		public CalendarEventRepeatType Repeat;
		public int Interval;
		/// <summary>
		/// Copied from the event item's RepeatEndTime when the event is loaded from the database.
		/// </summary>
		public DateTime RepeatUtilTime;
		public int RepeatCount;
		public string RepeatByDay;
		public string Notes;
		public int CalendarId;
		public string CalendarName;
		public CalendarEventStatus Status;
		public bool HasAlarm;
		public CalendarEventVisibility Visibility;
		public TimeSpan Duration;
		public string Sduration;
		public string TimeZone;
		public bool AllDay;
		public CalendarEventTransparency Transparency;
		public string AccountName;
		public string AccountType;
		/// <summary>
		/// Parent event id of an exception instance; left at 0 when the item's parentId is -1.
		/// </summary>
		public int OriginID;
		public DateTime OriginDate;
		public bool IsBirthDayEvent;
		public ICalendarReminderList Reminders;
		public ICalendarAttendeeList Attendees;
	}
}
