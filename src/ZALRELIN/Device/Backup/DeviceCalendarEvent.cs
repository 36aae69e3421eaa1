/*
 * Wraps a CalendarEventRecord as an editable calendar event. Reminders and attendees are kept in
 * their own item lists, and the duration is kept as a TimeSpan. The record-based constructor
 * copies the record's duration, reminders and attendees into those members and converts its times
 * to UTC. From then on, every read of Record writes those members back, so the record stays in
 * step with them. Reminder and attendee items each hold a small record of their own. Their lists
 * give new items random ids and look items up by id.
 */
using System;
using System.Globalization;

using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
	// CalendarEvent
	////////////////
	class CalendarEvent : DeviceObject<CalendarEventRecord>, ICalendarEvent, IAssignable<ICalendarEvent> {
		private CalendarManager owner;

		private CalendarReminderList reminders;
		private CalendarAttendeeList attendees;

		/// <summary>
		/// Kept as a TimeSpan and written to the record as total seconds; 90 minutes become 5400.
		/// </summary>
		private TimeSpan duration;

		public CalendarEvent (CalendarManager manager) {
			this.owner = manager;

			this.reminders = new CalendarReminderList ();
			this.attendees = new CalendarAttendeeList ();
		}
		public CalendarEvent (CalendarManager manager, CalendarEventRecord recoder) : this (manager) {
			// Duration, reminders and attendees are filled before the time conversion below. Each
			// Record read there rewrites the record's Duration, Reminders and Attendees from these
			// members. In the other order, the record's reminders and attendees would be replaced
			// by empty lists.
			Record = recoder;

			// Duration
			duration = TimeSpan.FromSeconds (recoder.Duration);

			// Reminders
			if (recoder.Reminders != null)
				foreach (CalendarEventRecord.ReminderRecord r in recoder.Reminders)
					reminders.Add (new CalendarReminderItem (r.Id, r.Minutes));

			// Attendees
			if (recoder.Attendees != null)
				foreach (CalendarEventRecord.AttendeeRecord r in recoder.Attendees)
					attendees.Add (new CalendarAttendeeItem (r.Id, r.Name, r.Email));

			// Convert local DateTime to UTC DateTime
			Record.StartTime = Record.StartTime.ToUniversalTime ();
			// ToUniversalTime treats times of local or unspecified kind as local time and leaves
			// times of UTC kind unchanged. StartTime and OriginDate get the same conversion.
			Record.EndTime   = Record.EndTime  .ToUniversalTime ();
			Record.OriginDate= Record.OriginDate.ToUniversalTime ();
		}

		//-------------------------
		public override CalendarEventRecord Record {
			// Each read refreshes Duration, Reminders and Attendees on the base record from this
			// object's members before returning it, so every accessor below works on a record that
			// matches the current lists.
			get {
				CalendarEventRecord record = base.Record;

				// Duration
				record.Duration = this.duration.TotalSeconds;

				// Reminders
				record.Reminders = reminders.GetRecords<CalendarEventRecord.ReminderRecord> ();
				// Attendees
				record.Attendees = attendees.GetRecords<CalendarEventRecord.AttendeeRecord> ();

				// done
				return record;
			}
		}
		/// <summary>Calendar</summary>
		public string Title {
			get { return Record.Title; }
			set { Record.Title = value; }
		}
		/// <summary>Calendar</summary>
		public string Description {
			get { return Record.Description; }
			set { Record.Description = value; }
		}
		/// <summary>Calendar</summary>
		public string Place {
			get { return Record.Place; }
			set { Record.Place = value; }
		}
		/// <summary>Calendar</summary>
		public DateTime StartTime {
			get { return Record.StartTime; }
			set { Record.StartTime = value; }
		}
		/// <summary>Calendar</summary>
		public DateTime EndTime {
			get { return Record.EndTime; }
			set { Record.EndTime = value; }
		}
		/// <summary>Calendar</summary>
		public CalendarEventRepeatType Repeat {
			get { return Record.Repeat; }
			set { Record.Repeat = value; }
		}
		/// <summary>Calendar</summary>
		public int Interval {
			get { return Record.Interval; }
			set { Record.Interval = value; }
		}
		/// <summary>Calendar</summary>
		public DateTime RepeatUntilTime {
			get { return Record.RepeatUntilTime; }
			set { Record.RepeatUntilTime = value; }
		}
		/// <summary>Calendar</summary>
		public string Notes {
			get { return Record.Notes; }
			set { Record.Notes = value; }
		}
		/// <summary>Calendar</summary>
		public int CalendarId {
			get { return Record.CalendarId; }
			set { Record.CalendarId = value; }
		}
		/// <summary>Calendar</summary>
		public string CalendarName {
			get { return Record.CalendarName; }
			set { Record.CalendarName = value; }
		}
		/// <summary>Calendar</summary>
		public string SyncId {
			get { return Record.SyncId; }
			set { Record.SyncId = value; }
		}
		/// <summary>Calendar</summary>
		public CalendarEventStatus Status {
			get { return Record.Status; }
			set { Record.Status = value; }
		}
		/// <summary>Calendar</summary>
		public bool HasAlarm {
			get { return Record.HasAlarm; }
			set { Record.HasAlarm = value; }
		}
		/// <summary>Calendar</summary>
		public CalendarEventVisibility Visibility {
			get { return Record.Visibility; }
			set { Record.Visibility = value; }
		}
		/// <summary>Calendar</summary>
		public TimeSpan Duration {
			get { return this.duration; }
			// Updates the field and the record's seconds at once, so the record is current even
			// before the next Record read.
			set {
				this.duration = value;
				Record.Duration = this.duration.TotalSeconds;
			}
		}
		/// <summary>Calendar</summary>
		public string Sduration {
			get { return Record.Sduration; }
			set { Record.Sduration = value; }
		}
		/// <summary>Calendar</summary>
		public string RepeatByDay {
			get { return Record.RepeatByDay; }
			set { Record.RepeatByDay = value; }
		}
		/// <summary>Calendar</summary>
		public string TimeZone {
			get { return Record.TimeZone; }
			set { Record.TimeZone = value; }
		}
		/// <summary>Calendar</summary>
		public bool AllDay {
			get { return Record.AllDay; }
			set { Record.AllDay = value; }
		}
		/// <summary>Calendar</summary>
		public CalendarEventTransparency IsTransparency {
			get { return Record.IsTransparency; }
			set { Record.IsTransparency = value; }
		}
		/// <summary>Calendar</summary>
		public ICalendarReminderList Reminders {
			get { return reminders; }
		}
		/// <summary>Calendar</summary>
		public ICalendarAttendeeList Attendees {
			get { return attendees; }
		}
		/// <summary>Calendar</summary>
		public int OriginID {
			get { return Record.OriginID; }
		}
		/// <summary>Calendar</summary>
		public DateTime OriginDate {
			get { return Record.OriginDate; }
		}
		// IDataItem
		public int Id {
			get { return Record.Id; }
			set { Record.Id = value; }
		}
		// IAccount
		public string AccountName {
			get { return Record.AccountName; }
			set { Record.AccountName = value; }
		}
		public string AccountType {
			get { return Record.AccountType; }
			set { Record.AccountType = value; }
		}
		public int RepeatCount {
			get { return Record.RepeatCount; }
			set { Record.RepeatCount = value; }
		}

		/// <summary>Calendar</summary>
		public void Assign (ICalendarEvent source) {
			// A null source leaves the event untouched. For a non-null source, every field is
			// copied, and each source reminder and attendee is added as a new item carrying the
			// source's id and values.
			if (source != null) {
				// CalendarEventData
				Record.Id					= ((IIntIdKeyDataItem)source).Id;
				Record.CalendarId			= source.CalendarId;
				Record.CalendarName			= source.CalendarName;
				Record.Title				= source.Title;
				Record.Place				= source.Place;
				Record.TimeZone				= source.TimeZone;
				Record.Description			= source.Description;
				Record.AllDay				= source.AllDay;
				Record.StartTime			= source.StartTime;
				Record.EndTime				= source.EndTime;

				Record.Repeat				= source.Repeat;
				Record.RepeatUntilTime		= source.RepeatUntilTime;

				// Account
				Record.AccountName			= source.AccountName;
				Record.AccountType			= source.AccountType;

				// Duration
				this.Duration				= source.Duration;
				Record.Sduration			= source.Sduration;

				Record.HasAlarm				= source.HasAlarm;
				Record.IsTransparency		= source.IsTransparency;

				Record.Notes				= source.Notes;
				
				Record.Status				= source.Status;
				Record.Visibility			= source.Visibility;

				// OriginID and OriginDate have no setters on the event, so they are written on the
				// record directly.
				Record.OriginID				= source.OriginID;
				Record.OriginDate			= source.OriginDate;

				Record.RepeatCount			= source.RepeatCount;
				Record.Interval				= source.Interval;

				// CalendarReminderItem
				if (source.Reminders != null)
					foreach (ICalendarReminderItem r in source.Reminders)
						reminders.Add (new CalendarReminderItem (r.Id, r.Minutes));

				// CalendarAttendeeItem
				if (source.Attendees != null)
					foreach (ICalendarAttendeeItem r in source.Attendees)
						attendees.Add (new CalendarAttendeeItem (r.Id, r.Name, r.Email));
			}
		}
		// IMobileItemSync
		IAsyncTask IMobileItemSync.Save (SyncItemCompletedHandler callback, object userState) {
			return Save (callback, userState);
		}
	}

	/// <summary>Calendar</summary>
	class CalendarReminderItem : DataItem<CalendarEventRecord.ReminderRecord>, ICalendarReminderItem {
		public CalendarReminderItem (int id, long minutes) {
			this.Record.Id			= id;
			this.Record.Minutes		= minutes;
		}

		public int Id {
			get { return Record.Id; }
		}
		public long Minutes {
			get { return Record.Minutes; }
			set { Record.Minutes = value; }
		}
	}
	class CalendarReminderList : DataItemList<CalendarReminderItem, ICalendarReminderItem>, ICalendarReminderList {
		public CalendarReminderList () {}

		public ICalendarReminderItem Add (long minutes) {
			// The id comes from a Random seeded with a new Guid's hash code; Next() returns a
			// value from 0 up to Int32.MaxValue minus one.
			CalendarReminderItem item = new CalendarReminderItem (new Random (Guid.NewGuid().GetHashCode ()).Next (), minutes);
			Add (item);

			return item;
		}
		ICalendarReminderItem ICalendarReminderList.Find (int id) {
			return this.Find (id);
		}
		/// <summary>
		/// Hides the base Find with a linear search by id. It returns the first match, or null when
		/// no item has that id, and the explicit interface version forwards here.
		/// </summary>
		public new CalendarReminderItem Find (int id) {
			foreach(CalendarReminderItem item in this) {
				if (item.Id == id) {
					return item;
				}
			}
			return null;
		}

		void ICalendarReminderList.RemoveAt (int index) {
			base.RemoveAt (index);
		}

		ICalendarReminderItem ICalendarReminderList.this [int index] {
			get { return base [index]; }
		}
	}
	/// <summary>Calendar</summary>
	class CalendarAttendeeItem : DataItem<CalendarEventRecord.AttendeeRecord>, ICalendarAttendeeItem {
		public CalendarAttendeeItem (int id, string name, string email) {
			this.Record.Id			= id;
			this.Record.Name		= name;
			this.Record.Email		= email;
		}

		public int Id {
			get { return Record.Id; }
		}
		public string Name {
			get { return Record.Name; }
			set { Record.Name = value; }
		}
		public string Email {
			get { return Record.Email; }
			set { Record.Email = value; }
		}
	}
	class CalendarAttendeeList : DataItemList<CalendarAttendeeItem, ICalendarAttendeeItem>, ICalendarAttendeeList {
		public CalendarAttendeeList () {}

		public ICalendarAttendeeItem Add (string name, string email) {
			// Uses the same id scheme as reminders: a non-negative id from a Random seeded with a
			// new Guid's hash code.
			CalendarAttendeeItem item = new CalendarAttendeeItem (new Random (Guid.NewGuid().GetHashCode ()).Next (), name, email);
			Add (item);

			return item;
		}
		ICalendarAttendeeItem ICalendarAttendeeList.Find (int id) {
			return this.Find (id);
		}
		/// <summary>
		/// Linear search by id that returns the first attendee with that id, or null when none
		/// matches.
		/// </summary>
		public new CalendarAttendeeItem Find (int id) {
			foreach(CalendarAttendeeItem item in this) {
				if (item.Id == id) {
					return item;
				}
			}
			return null;
		}

		void ICalendarAttendeeList.RemoveAt (int index) {
			base.RemoveAt (index);
		}

		ICalendarAttendeeItem ICalendarAttendeeList.this [int index] {
			get { return base [index]; }
		}
	}
}
