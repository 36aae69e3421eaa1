using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// A calendar event item over its record.
	/// </summary>
	public abstract class BaseCalendarEvent<T> : DataItem<T>, ICalendarEventData where T : BaseCalendarEventRecord, new()
	{
		/// <summary>
		/// All properties pass straight through to Record, and setting one changes the record
		/// itself.
		/// </summary>
		public int Id
		{
			get { return Record.Id; }
			set { Record.Id = value; }
		}

		public string SyncId
		{
			get { return Record.SyncId; }
			set { Record.SyncId = value; }
		}

		public string Title
		{
			get { return Record.Title; }
			set { Record.Title = value; }
		}

		public string Description
		{
			get { return Record.Description; }
			set { Record.Description = value; }
		}

		public string Place
		{
			get { return Record.Place; }
			set { Record.Place = value; }
		}

		public DateTime StartTime
		{
			get { return Record.StartTime; }
			set { Record.StartTime = value; }
		}

		public DateTime EndTime
		{
			get { return Record.EndTime; }
			set { Record.EndTime = value; }
		}

		public CalendarEventRepeatType Repeat
		{
			get { return Record.Repeat; }
			set { Record.Repeat = value; }
		}

		public int Interval
		{
			get { return Record.Interval; }
			set { Record.Interval = value; }
		}

		/// <summary>
		/// Maps to Record.RepeatUtilTime, which is spelled differently from this property.
		/// </summary>
		public DateTime RepeatUntilTime
		{
			get { return Record.RepeatUtilTime; }
			set { Record.RepeatUtilTime = value; }
		}

		public int RepeatCount
		{
			get { return Record.RepeatCount; }
			set { Record.RepeatCount = value; }
		}

		public string RepeatByDay
		{
			get { return Record.RepeatByDay; }
			set { Record.RepeatByDay = value; }
		}

		public string Notes
		{
			get { return Record.Notes; }
			set { Record.Notes = value; }
		}

		public int CalendarId
		{
			get { return Record.CalendarId; }
			set { Record.CalendarId = value; }
		}

		public string CalendarName
		{
			get { return Record.CalendarName; }
			set { Record.CalendarName = value; }
		}

		public CalendarEventStatus Status
		{
			get { return Record.Status; }
			set { Record.Status = value; }
		}

		public bool HasAlarm
		{
			get { return Record.HasAlarm; }
			set { Record.HasAlarm = value; }
		}

		public CalendarEventVisibility Visibility
		{
			get { return Record.Visibility; }
			set { Record.Visibility = value; }
		}

		/// <summary>
		/// Duration and Sduration are separate record members. Nothing here keeps the two
		/// consistent.
		/// </summary>
		public TimeSpan Duration
		{
			get { return Record.Duration; }
			set { Record.Duration = value; }
		}

		public string Sduration
		{
			get { return Record.Sduration; }
			set { Record.Sduration = value; }
		}

		public string TimeZone
		{
			get { return Record.TimeZone; }
			set { Record.TimeZone = value; }
		}

		public bool AllDay
		{
			get { return Record.AllDay; }
			set { Record.AllDay = value; }
		}

		/// <summary>
		/// Backed by Record.Transparency and typed as an enum, not a bool.
		/// </summary>
		public CalendarEventTransparency IsTransparency
		{
			get { return Record.Transparency; }
			set { Record.Transparency = value; }
		}

		public string AccountName
		{
			get { return Record.AccountName; }
			set { Record.AccountName = value; }
		}

		public string AccountType
		{
			get { return Record.AccountType; }
			set { Record.AccountType = value; }
		}

		public int OriginID
		{
			get { return Record.OriginID; }
			set { Record.OriginID = value; }
		}

		public DateTime OriginDate
		{
			get { return Record.OriginDate; }
			set { Record.OriginDate = value; }
		}

		/// <summary>
		/// Read-only: the record's own list is returned. Reminders are changed by editing that
		/// list, not by replacing it.
		/// </summary>
		public ICalendarReminderList Reminders
		{
			get { return Record.Reminders; }
		}

		public ICalendarAttendeeList Attendees
		{
			get { return Record.Attendees; }
		}
	}
}
