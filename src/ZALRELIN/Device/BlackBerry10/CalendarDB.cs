/*
 * Reads calendars, events and attendees from the 1-pim.db SQLite file under an unpacked device
 * folder and turns them into BB10CalendarItem and BB10CalendarEventItem objects. The constructor
 * picks the database path, and GetCalendarListAndEvents must run before the two array properties
 * return anything; each run rebuilds both lists from scratch. Events are fetched once per distinct
 * account id among the calendars, and attendees once per event, through SqliteHelper queries whose
 * rows fill the nested row classes. Along the way all-day times are shifted, busy status and
 * sensitivity become enum values, and the recurrence rule text is split into parts.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using ZALRELIN.Common.Data;
using ZALRELIN.Common;
using System.Diagnostics;
using Mono.Data.Sqlite;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// 1. maintain the calendar list
	/// 2. maintain the calendar event list
	/// 3. load the 1-pim.db sqlite database, and translate the values to the
	///    customized objects.
	/// </summary>
	public class CalendarDB
	{
		#region Calendar Database query string

		//BB10 Get all calendar datas SQL
		private static string GetAllCalendars_10_2_0
			= @"SELECT * FROM Calendar;";

		//BB10 Get all events data SQL
		private static string GetAllEvents_10_2_0
			= @"SELECT * FROM CalendarEvent";

		//BB10 Get events by calendar id data SQL
		private static string GetEventsById_10_2_0
			= GetAllEvents_10_2_0 + " WHERE account_id = @id";

		//BB10 Get all attendees data SQL
		private static string GetAllAttendees_10_2_0
			= @"SELECT * FROM EventAttendee";

		//BB10 Get attendees by event id data SQL
		private static string GetAttendeesById_10_2_0
			= GetAllAttendees_10_2_0 + " WHERE event_id = @id";

		#endregion

		#region Private Class

		/// <summary>
		/// Row shape of the Calendar table. Of its fields, only id and account_id are read when
		/// building calendars.
		/// </summary>
		private class CalendarDBItem
		{
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int id = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int account_id = -1;

			[Obfuscation(Exclude = true, Feature = "rename")]
			public string name;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime creation_date = DateTime.MinValue;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime modification_date = DateTime.MinValue;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public bool visible;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public bool read_only;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int type = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int sync_config = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string owner_email = string.Empty;
		}

		/// <summary>
		/// Public because each BB10CalendarEventItem keeps its source row in its EventDBItem field.
		/// parent_id stays -1 for an event without a parent, which decides whether parentDateTime
		/// is set.
		/// </summary>
		public class EventDBItem
		{
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int id = -1;
			/// <summary>
			/// A value of 2 maps to Private visibility; any other value, including the default -1,
			/// maps to Public.
			/// </summary>
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int sensitivity = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string guid = string.Empty;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int account_id = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int folder_id = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int parent_id = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string sync_id = string.Empty;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime original_start_time = DateTime.MinValue;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime modification_date = DateTime.MinValue;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime creation_date = DateTime.MinValue;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string url = string.Empty;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string subject = string.Empty;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string location_description = string.Empty;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public bool all_day = false;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string timezone = string.Empty;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime start_time = DateTime.MinValue;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime end_time = DateTime.MinValue;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string body = string.Empty;
			/// <summary>
			/// Values 0 to 3 are mapped to IsBusy and Status; other values leave both at their
			/// defaults.
			/// </summary>
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int busy_status = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int duration = -1;
			/// <summary>
			/// Minutes before the start; zero still counts as a reminder, while any negative value
			/// means no alarm.
			/// </summary>
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int reminder = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int meeting_status = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string rrule = string.Empty;
			/// <summary>
			/// Used only when the rule's UNTIL part gave no end time.
			/// </summary>
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime rrule_end_date = DateTime.MinValue;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public bool read_only = false;
		}

		/// <summary>
		/// Row shape of the EventAttendee table; event_id is the column the attendee query filters
		/// on, and only id, name and email are copied out.
		/// </summary>
		private class EventAttendeeDBItem
		{
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int id = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int event_id = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string email = string.Empty;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string name = string.Empty;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public string type = string.Empty;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int contact_id = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public int status = -1;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime creation_date = DateTime.MinValue;
			[Obfuscation(Exclude = true, Feature = "rename")]
			public DateTime modification_date = DateTime.MinValue;
		}

		#endregion

		#region Private Field

		/// <summary>
		/// Folder holding 1-pim.db, chosen once in the constructor.
		/// </summary>
		private string dbFolderPath;
		/// <summary>
		/// Created on dbPath in the constructor before the file is known to exist; queries run
		/// through it only after GetCalendarListAndEvents has found the file.
		/// </summary>
		private SqliteHelper dataHelper;
		/// <summary>
		/// Replaced with a new list on every load, so arrays taken earlier keep their old contents.
		/// </summary>
		private List<BB10CalendarItem> calendarList;
		private List<BB10CalendarEventItem> eventList;
		private VersionKind kind;
		private string dbPath;

		#endregion

		#region Public Property

		/// <summary>
		/// Returns an array copy of the list holding the same item objects; empty until
		/// GetCalendarListAndEvents has run and found the database.
		/// </summary>
		public BB10CalendarItem[] BB10CalendarArray
		{
			get
			{
				return calendarList.ToArray();
			}
		}

		public BB10CalendarEventItem[] BB10CalendarEventArray
		{
			get
			{
				return eventList.ToArray();
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Tries the sysdata folder first. When 1-pim.db is missing there, it falls back to the
		/// _startup_data folder without checking that one; the load method then treats a missing
		/// file as empty.
		/// </summary>
		public CalendarDB(string rootFolderPath, VersionKind kind)
		{
			this.kind = kind;
			dbFolderPath = Path.Combine(rootFolderPath, @"S/settings/accounts/1000/sysdata/pim/db");
			//if not found, switch the path for 10.3.1
			dbPath = Path.Combine(dbFolderPath, "1-pim.db");
			if (!File.Exists(dbPath))
			{
				dbFolderPath = Path.Combine(rootFolderPath, @"S/settings/accounts/1000/_startup_data/sysdata/pim/db");
			}
			// Rebuilt so that it points at whichever folder was chosen above.
			dbPath = Path.Combine(dbFolderPath, "1-pim.db");
			dataHelper = new SqliteHelper(dbPath);
			calendarList = new List<BB10CalendarItem>();
			eventList = new List<BB10CalendarEventItem>();
		}

		#endregion

		#region Public method
		
		/// <summary>
		/// Every calendar row becomes a calendar with fixed title and account labels. Events for
		/// its account id are loaded only the first time that account id is seen, and each event's
		/// attendees are queried right after it is converted.
		/// </summary>
		public void GetCalendarListAndEvents()
		{
			Trace.WriteLine("<MT_BB> start load calendar...");
			calendarList = new List<BB10CalendarItem>();
			eventList = new List<BB10CalendarEventItem>();

			// A missing database leaves both lists empty instead of throwing.
			if (!File.Exists(dbPath))
			{
				Trace.WriteLine("<MT_BB> calendar db does not exist!");
				return;
			}

			List<CalendarDBItem> calendarDBList = QueryCalendarList();
			List<int> loadedAccountIds = new List<int>();
			foreach (CalendarDBItem item in calendarDBList)
			{
				//handle calendars
				BB10CalendarItem calendar = new BB10CalendarItem();
				calendar.Id = item.id;
				calendar.Title = "My calendar";
				calendar.AccountId = item.account_id;
				calendar.AccountName = "Local";
				calendar.AccountType = "Local";
				calendarList.Add(calendar);

				//handle events
				if (loadedAccountIds.Contains(calendar.AccountId))
				{
					// The calendar itself is still listed; only its events are skipped.
					continue;
				}
				// Without this, calendars sharing an account would load the same events twice. For
				// example, calendars 5 and 6 on account 1 query account 1 only once.
				loadedAccountIds.Add(calendar.AccountId);
				// Events are filtered by account_id, not by calendar.
				List<EventDBItem> eventDBList = QueryEventsById(calendar.AccountId);
				foreach (EventDBItem source in eventDBList)
				{
					BB10CalendarEventItem target = new BB10CalendarEventItem();
					// All-day example: a stored start of 00:00 and an end of 00:00 the next day
					// give an EndTime of 23:59:59.9999999 on the first day. StartTime becomes the
					// start converted to local time plus 10,000,000 ticks, which is one second.
					target.AllDay = source.all_day;
					target.CalendarId = source.folder_id;

					//handle all day time
					if (target.AllDay)
					{
						//BlackBerry all day event last day will cross to next day.
						//we need to minus 1 tick. and convert to DateTimeKind.UTC. otherwise, the time will changed in TimeZone process
						target.EndTime = new DateTime(source.end_time.Ticks - 1, DateTimeKind.Utc);

						//we need to convert to local time and add one second to make sure it works good in ZALRELIN/BB.
						target.StartTime = new DateTime(source.start_time.ToLocalTime().Ticks + 10000000L, DateTimeKind.Utc);
					}
					else
					{
						// Timed events keep their ticks unchanged and are only relabelled as Utc.
						target.EndTime = new DateTime(source.end_time.Ticks, DateTimeKind.Utc);
						target.StartTime = new DateTime(source.start_time.Ticks, DateTimeKind.Utc);
					}

					// Notes is always empty; the row body goes to Description instead.
					target.Notes = string.Empty;
					target.Place = source.location_description;
					target.Description = source.body;
					target.ReminderMinites = source.reminder;
					// Computed from the unadjusted stored times, so all-day shifting does not
					// change it.
					target.Duration = new TimeSpan(source.end_time.Subtract(source.start_time).Ticks);
					// Zero counts as a reminder at the start time; only negative values, such as
					// the row default -1, mean no alarm.
					if (target.ReminderMinites >= 0)
					{
						target.HasAlarm = true;
						BB10ReminderItem reminder = new BB10ReminderItem();
						reminder.Id = target.Id;
						reminder.Minutes = target.ReminderMinites;
						target.ReminderArray = new BB10ReminderItem[] { reminder };
					}
					else
					{
						target.HasAlarm = false;
					}

					target.SyncId = source.sync_id;
					target.TimeZone = source.timezone;
					target.Title = source.subject;
					target.parentId = source.parent_id;
					// -1 is the row default for no parent, so only child rows get parentDateTime.
					if (source.parent_id != (-1))
					{
						target.parentDateTime = new DateTime(source.original_start_time.ToLocalTime().Ticks, DateTimeKind.Utc);
					}

					// Free and tentative count as not busy, confirmed and unavailable as busy; any
					// other value leaves IsBusy false and Status at its default.
					switch (source.busy_status)
					{
						case 0:
							//BB10 Free
							target.IsBusy = false;
							target.Status = CalendarEventStatus.Confirmed;
							break;
						case 1:
							//BB10 Tentative
							target.IsBusy = false;
							target.Status = CalendarEventStatus.Tentative;
							break;
						case 2:
							//BB10 Confirmed
							target.IsBusy = true;
							target.Status = CalendarEventStatus.Confirmed;
							break;
						case 3:
							//BB10 Unavailable
							target.IsBusy = true;
							target.Status = CalendarEventStatus.Confirmed;
							break;
						default:
							break;
					}

					//process the rrule like this "FREQ=DAILY;INTERVAL=1;COUNT=4;WKST=SU;UNTIL=20130711T155959Z"
					if (!string.IsNullOrEmpty(source.rrule))
					{
						try
						{
							// Splitting on both '=' and ';' gives alternating keys and values; for
							// example, FREQ=DAILY;INTERVAL=1 becomes FREQ, DAILY, INTERVAL, 1. An
							// empty value shifts the pairing, and a leftover key or a repeated key
							// throws. The outer catch then drops the rest of the rule but keeps
							// anything already set.
							string[] rruleArray = source.rrule.Split(new string[] { "=", ";" }, StringSplitOptions.RemoveEmptyEntries);
							Dictionary<string, string> rrulePairs = new Dictionary<string, string>();
							for (int i = 0; i < rruleArray.Length; i += 2)
							{
								rrulePairs.Add(rruleArray[i], rruleArray[i + 1]);
							}

							if (rrulePairs.ContainsKey("INTERVAL"))
							{
								int interval = 0;
								// A value that does not parse leaves 0.
								int.TryParse(rrulePairs["INTERVAL"], out interval);
								target.Interval = interval;
							}

							if (rrulePairs.ContainsKey("COUNT"))
							{
								int count = 0;
								int.TryParse(rrulePairs["COUNT"], out count);
								target.RepeatCount = count;
							}

							if (rrulePairs.ContainsKey("BYDAY"))
							{
								target.repeatByDay = rrulePairs["BYDAY"];
							}

							if (rrulePairs.ContainsKey("UNTIL"))
							{
								string rruleUntil = rrulePairs["UNTIL"];
								// Only the 16-character UTC form yyyyMMddTHHmmssZ is read, with T
								// at index 8 and Z at index 15. A date-only UNTIL is ignored here
								// and left to rrule_end_date below.
								if (rruleUntil.Contains("T") && rruleUntil.EndsWith("Z") && rruleUntil.IndexOf("T") == 8 && rruleUntil.IndexOf("Z") == 15)
								{
									// Out-of-range parts such as month 13 make the DateTime
									// constructor throw; the empty catch leaves RepeatEndTime
									// unset.
									try
									{
										int year = int.Parse(rruleUntil.Substring(0, 4));
										int month = int.Parse(rruleUntil.Substring(4, 2));
										int day = int.Parse(rruleUntil.Substring(6, 2));
										int hour = int.Parse(rruleUntil.Substring(9, 2));
										int minute = int.Parse(rruleUntil.Substring(11, 2));
										int second = int.Parse(rruleUntil.Substring(13, 2));
										target.RepeatEndTime = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
									}
									catch
									{
									}
								}
							}

							// A missing FREQ throws KeyNotFoundException, caught below, so Repeat
							// keeps its default; an unknown frequency gives None.
							switch (rrulePairs["FREQ"])
							{
								case "DAILY":
									target.Repeat = CalendarEventRepeatType.Daily;
									break;
								case "WEEKLY":
									target.Repeat = CalendarEventRepeatType.Weekly;
									break;
								case "MONTHLY":
									target.Repeat = CalendarEventRepeatType.Monthly;
									break;
								case "YEARLY":
									target.Repeat = CalendarEventRepeatType.Yearly;
									break;
								default:
									target.Repeat = CalendarEventRepeatType.None;
									break;
							}
						}
						catch
						{
						}
					}
					else
					{
						target.Repeat = CalendarEventRepeatType.None;
					}

					// rrule_end_date fills RepeatEndTime only for repeating events, and only when
					// UNTIL produced nothing.
					if (target.Repeat != CalendarEventRepeatType.None && source.rrule_end_date != DateTime.MinValue)
					{
						if (target.RepeatEndTime == DateTime.MinValue)
						{
							target.RepeatEndTime = source.rrule_end_date;
						}
					}

					// Set here, before the attendee query below that uses it.
					target.Id = source.id;

					target.Visiblility = (source.sensitivity == 2 ? CalendarEventVisibility.Private : CalendarEventVisibility.Public);

					List<BB10EventAttendeeItem> attendeeList = new List<BB10EventAttendeeItem>();
					// One attendee query runs per event.
					List<EventAttendeeDBItem> attendeeDBList = QueryAttendeeList(target.Id);
					foreach (EventAttendeeDBItem attendeeItem in attendeeDBList)
					{
						BB10EventAttendeeItem attendee = new BB10EventAttendeeItem();
						attendee.Id = attendeeItem.id;
						attendee.Name = attendeeItem.name;
						attendee.Email = attendeeItem.email;
						attendeeList.Add(attendee);
					}

					target.AttendeeArray = attendeeList.ToArray();
					// The raw row is kept so later code can reach columns not copied above.
					target.EventDBItem = source;

					eventList.Add(target);
				}
			}

			Trace.WriteLine("<MT_BB> end load calendar...");
		}

		#endregion

		#region Private Method

		private List<CalendarDBItem> QueryCalendarList()
		{
			return dataHelper.ExecuteDataList<CalendarDBItem>(GetAllCalendars_10_2_0);
		}

		private List<EventDBItem> QueryEventsById(int calendarId)
		{
			return dataHelper.ExecuteDataList<EventDBItem>(GetEventsById_10_2_0,
				new SqliteParameter("@id", calendarId));
		}

		private List<EventAttendeeDBItem> QueryAttendeeList(int eventId)
		{
			return dataHelper.ExecuteDataList<EventAttendeeDBItem>(GetAttendeesById_10_2_0, 
				new SqliteParameter("@id", eventId));
		}

		#endregion

	}
}
