/*
 * Reads and writes a calendar SQLite database through one SqliteHelper, which is created lazily
 * from DBPath on first use. The read methods query Calendar, Alarm, and CalendarItem joined with
 * location, Recurrence and Calendar. They map the rows into BaseCalendarRecord,
 * BaseCalendarEventRecord and BaseReminderRecord objects, turning date text into DateTime through
 * DBTimeToCalendarTime. SaveCalendar inserts each calendar, then that calendar's events, then each
 * saved event's recurrence, alarms, occurrence cache rows and location. Child rows are linked to
 * their parents through the helper's last insert row id. ClearAll deletes rows from a fixed list
 * of tables and then closes the connection, SaveCalendar closes it in a finally block, and Dispose
 * closes it if it is still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using ZALRELIN.Device;
using Mono.Data.Sqlite;
using System.Data;
using System.Collections;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace Syromex.IOSDatabase.Calendars
{
    public class CalendarDB : ICalendarDB, IDisposable
    {
        #region Fields

        /// <summary>
        /// Shared by every query and insert in the class; it stays null until the sqliteHelper
        /// property is first read, which is why Dispose checks it for null.
        /// </summary>
        private SqliteHelper _sqliteHelper;

        private Dictionary<string, string> _calendarNameDict;

        #endregion

        #region Properties
        
        /// <summary>
        /// Builds the helper from DBPath on first access, so DBPath must already be set; the
        /// constructor sets it, and every later call reuses the same helper.
        /// </summary>
        private SqliteHelper sqliteHelper
        {
            get
            {
                if (_sqliteHelper == null)
                {
                    _sqliteHelper = new SqliteHelper(this.DBPath);
                }              
                return this._sqliteHelper;
            }
        }       
        
        /// <summary>
        /// Maps each Calendar ROWID, as text, to its title. The query runs again whenever the
        /// cached dictionary is null or empty, so a database with no calendars is queried on every
        /// read.
        /// </summary>
        private Dictionary<string, string> CalendarNameDict
        {
            get
            {
                if (_calendarNameDict == null || _calendarNameDict.Count == 0)
                {
                    DataTable dt = sqliteHelper.ExecuteDataTable(@"select ROWID,title from Calendar");
                    // When the helper returns null, the field keeps its previous value, which may
                    // itself be null.
                    if (dt != null)
                    {
                        this._calendarNameDict = new Dictionary<string, string>(dt.Rows.Count);
                        foreach (DataRow row in dt.Rows)
                        {

                            try
                            {
                                // Dictionary.Add throws on a duplicate key; the empty catch keeps
                                // the first title for that ROWID and moves on to the next row.
                                this._calendarNameDict.Add(row[0].ToString(), row[1].ToString());
                            }
                            catch { }
                        }
                    }
                }

                return _calendarNameDict;
            }
        }

        public string DBPath { get; private set; }

        public Version IOSVersion { get; private set; }

        #endregion        
        
        #region Constructors

        /// <summary>
        /// Only stores the version and the path; no connection is made until the first query reads
        /// sqliteHelper.
        /// </summary>
        public CalendarDB(Version IOSVersion, string calendarDBPath)
        {
            this.IOSVersion = IOSVersion;
            this.DBPath = calendarDBPath;
        }

        #endregion        

        #region Methods

        public IList<BaseCalendarRecord> GetCalendarList()
        {
            // Keeps only calendars whose supported_entity_types is 4 or 0. Both accountName and
            // accountType come from Store.name, and the left join leaves them null when store_id
            // matches no Store row.
            return sqliteHelper.ExecuteDataList<BaseCalendarRecord>("select a.ROWID as ID,a.Title,a.Flags,a.supported_entity_types as types,b.name as accountName,b.name as accountType from Calendar a left join Store as b on b.ROWID==a.store_id where (supported_entity_types=4 or supported_entity_types=0)");           
        }

        /// <summary>
        /// Parses date text and returns it with Kind set to Utc. With no tzName, or a name
        /// containing "gmt" in any case, the parsed wall time is kept unchanged. Otherwise
        /// TimeZoneConvert.ConvertTimeToUTC may shift it. Null, empty or unparsable text, and any
        /// exception, give DateTime.MinValue.
        /// </summary>
        private static DateTime DBTimeToCalendarTime(string strDBTime,string tzName)
        {
            DateTime time = DateTime.MinValue;

            try
            {
                DateTime timeValue = DateTime.MinValue;

                if (!string.IsNullOrEmpty(strDBTime))
                {
                    if (DateTime.TryParse(strDBTime, out timeValue))
                    {
                        // Relabels the parsed ticks as UTC without shifting them; this is the
                        // result unless a named zone converts it below.
                        time = new DateTime(timeValue.Ticks, DateTimeKind.Utc);

                        if (!string.IsNullOrEmpty(tzName))
                        {

                            if (tzName.ToLower().Contains("gmt"))
                            {
                                //avoid convert twice
                            }
                            else
                            {

                                // If the conversion reports false, time is reset to the unshifted
                                // UTC value, so the result never depends on what the call left in
                                // the ref argument.
                                if (!TimeZoneConvert.ConvertTimeToUTC(timeValue, tzName, ref time))
                                {
                                    time = new DateTime(timeValue.Ticks, DateTimeKind.Utc);
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }

            return time;
        }

        /// <summary>
        /// Reads every CalendarItem with its location, recurrence and calendar title, and maps each
        /// row to a BaseCalendarEventRecord. Returns null when the query throws, returns null or
        /// yields no rows, so callers must test for null rather than for an empty list.
        /// </summary>
        public IList<BaseCalendarEventRecord> GetCalendarEventList()
        {
            IList<DBCalendarEvent> list = null;

            try
            {
                // The two queries are identical except that this branch also selects
                // Location.address as LocationAddress; the fallback exists for databases that lack
                // that column.
                if (sqliteHelper.IsTableHasColumn("Location", "address"))
                {
                    // Each date column goes through SQLite datetime, reading the stored number as
                    // seconds with 'unixepoch' and then adding a fixed number of days, which
                    // yields text for DBTimeToCalendarTime. Because of the left joins, an item
                    // with several location or recurrence rows appears once per combination.
                    list = sqliteHelper.ExecuteDataList<DBCalendarEvent>(@"select a.RowId as ID,a.summary,a.description,a.start_tz,datetime(a.start_date, 'unixepoch', '+11323 day') as start_date,datetime(a.end_date, 'unixepoch', '+11323 day') as end_date,a.all_day,a.calendar_id,a.url,a.birthday_id,a.hidden,a.availability, a.has_recurrences,a.has_attendees,a.priority,a.due_date,a.due_all_day,a.completion_date,a.birthday_id, a.orig_item_id,datetime(a.orig_date, 'unixepoch', '+11323 day') as orig_date, b.Title as Location, b.address as LocationAddress,c.Frequency,c.Interval,datetime(c.End_date, 'unixepoch', '+11323 day') as Recurrence_End_Date, datetime(c.cached_end_date, 'unixepoch', '+11323 day') as recurrence_cached_end_date, c.cached_end_date_tz as recurrence_cached_end_date_tz,d.title as calendarName,c.count as Recurrence_Cout,c.week_start as weekStart,c.specifier as specifier  from CalendarItem a left join location b on a.ROWID=b.item_owner_id left join Recurrence c on a.ROWID=c.owner_id left join Calendar d on a.calendar_id=d.ROWID"); 
                }
                else
                {
                    list = sqliteHelper.ExecuteDataList<DBCalendarEvent>(@"select a.RowId as ID,a.summary,a.description,a.start_tz,datetime(a.start_date, 'unixepoch', '+11323 day') as start_date,datetime(a.end_date, 'unixepoch', '+11323 day') as end_date,a.all_day,a.calendar_id,a.url,a.birthday_id,a.hidden,a.availability, a.has_recurrences,a.has_attendees,a.priority,a.due_date,a.due_all_day,a.completion_date,a.birthday_id, a.orig_item_id,datetime(a.orig_date, 'unixepoch', '+11323 day') as orig_date, b.Title as Location,c.Frequency,c.Interval,datetime(c.End_date, 'unixepoch', '+11323 day') as Recurrence_End_Date, datetime(c.cached_end_date, 'unixepoch', '+11323 day') as recurrence_cached_end_date, c.cached_end_date_tz as recurrence_cached_end_date_tz,d.title as calendarName,c.count as Recurrence_Cout,c.week_start as weekStart,c.specifier as specifier  from CalendarItem a left join location b on a.ROWID=b.item_owner_id left join Recurrence c on a.ROWID=c.owner_id left join Calendar d on a.calendar_id=d.ROWID"); 
                }

            }
            catch (Exception ex)
            {
                // The error is only written to the console; list stays null, so the method returns
                // null.
                Console.WriteLine("database error:" + ex.ToString());
            }

            if (list != null)
            {                
                if (list.Count > 0)
                {
                    List<BaseCalendarEventRecord> recordList = new List<BaseCalendarEventRecord>(list.Count);

                    foreach (DBCalendarEvent item in list)
                    {
                        BaseCalendarEventRecord record = new BaseCalendarEventRecord();

                        record.Id = item.ID;
                        // Any nonzero all_day value counts as an all-day event.
                        record.AllDay = (item.all_day == 0 ? false : true);
                        record.CalendarId = item.calendar_id;
                        record.CalendarName = item.calendarName;
                        record.Description = item.description;
                        record.Duration = new TimeSpan(0);
                        // An availability of 0 maps to opaque, and every other value maps to
                        // transparent.
                        record.Transparency = (item.availability == 0 ? CalendarEventTransparency.ctOpaque : CalendarEventTransparency.ctTransparent);//CalendarEventTransparency

                        // Place uses whichever of the title and the address is present, and joins
                        // them with a newline when both are; a title "A" and an address "B" give
                        // "A\nB".
                        if (string.IsNullOrEmpty(item.LocationAddress))
                        {
                            record.Place = item.Location;//Place
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(item.Location))
                            {
                                record.Place = item.LocationAddress;
                            }
                            else
                            {
                                record.Place = item.Location + '\n' + item.LocationAddress;
                            }                            
                        }

                        // Repeat is derived from frequency, interval and specifier together, while
                        // Interval is copied through unchanged.
                        record.Repeat = CalendarCommon.GetCalendarEventRepeatType(item.Frequency, item.Interval, item.specifier);//CalendarEventRepeatType
                        record.Interval = item.Interval;//Int            
             
                        // A null zone is passed for all of these times, so the stored text is only
                        // relabelled as UTC and not shifted; start_tz is simply copied into
                        // TimeZone below.
                        record.StartTime = DBTimeToCalendarTime(item.start_date, null);

                        record.EndTime = DBTimeToCalendarTime(item.end_date, null);

                        record.OriginDate = DBTimeToCalendarTime(item.orig_date, null);

                        // An explicit recurrence end date takes priority; otherwise the cached end
                        // date is used. If both are empty, RepeatUtilTime becomes
                        // DateTime.MinValue.
                        if (!string.IsNullOrEmpty(item.Recurrence_End_Date))
                        {
                            record.RepeatUtilTime = DBTimeToCalendarTime(item.Recurrence_End_Date, null);//DateTime                            
                        }
                        else
                        {
                            record.RepeatUtilTime = DBTimeToCalendarTime(item.recurrence_cached_end_date, null);//DateTime   
                        }

                        record.Status = CalendarEventStatus.Confirmed;//CalendarEventStatus

                        record.TimeZone = item.start_tz;//String
                        record.Title = item.summary;//String
                        record.Visibility = CalendarEventVisibility.cvDefault;
                        // Notes are taken from the url column, with percent escapes removed by
                        // CocoaBag.RemovingPercentEncoding.
                        record.Notes = CocoaBag.RemovingPercentEncoding(item.url);

                        // Any positive birthday_id marks a birthday event; zero or a negative
                        // value does not.
                        record.IsBirthDayEvent = (item.birthday_id <= 0 ? false : true);//bool,
                        
                        record.OriginID = item.orig_item_id;   
               
                        record.RepeatCount = item.Recurrence_Cout;

                        // When no end date was found but a repeat count exists, the end is
                        // estimated from the start. A count of 5 passes 4 steps to GetRepeatTo,
                        // because the first occurrence is the start itself.
                        if (record.RepeatUtilTime.Date == DateTime.MinValue && item.Recurrence_Cout > 0)
                        {
                            record.RepeatUtilTime = GetRepeatTo(record.StartTime, record.Repeat, item.Recurrence_Cout - 1);
                        }

                        recordList.Add(record);
                    }

                    return recordList;
                }
            }

            return null;
        }

        /// <summary>
        /// Estimates the start of the last occurrence by adding nCout fixed-length steps: 1 day for
        /// daily and custom, 7 days for weekly, 31 for monthly and 365 for yearly. Every other
        /// repeat type, biweekly included, returns StartTime unchanged. For example, a weekly event
        /// with nCout 3 gives 86400 * 7 * 3 = 1,814,400 seconds, which is 21 days after the start.
        /// </summary>
        private DateTime GetRepeatTo(DateTime StartTime, CalendarEventRepeatType Repeat, int nCout)
        {
            DateTime toTime = StartTime;
            Int64 dayForSecond = 24 * 60 * 60;

            switch (Repeat)
            {
                case CalendarEventRepeatType.ctDaily:
                case CalendarEventRepeatType.ctCustom:
                    // The multiplication happens in Int64 because dayForSecond is Int64, and the
                    // result is cast to double only for AddSeconds.
                    toTime = toTime.AddSeconds((double)(dayForSecond * nCout));
                    break;
                case CalendarEventRepeatType.ctWeekly:
                    toTime = toTime.AddSeconds((double)(dayForSecond * 7 * nCout));
                    break;
                case CalendarEventRepeatType.ctMonthly:
                    toTime = toTime.AddSeconds((double)(dayForSecond * 31 * nCout));
                    break;
                case CalendarEventRepeatType.ctYearly:
                    toTime = toTime.AddSeconds((double)(dayForSecond * 365 * nCout));
                    break;
                default:
                    break;
            }   

            return toTime;
        }


        /// <summary>
        /// Maps every Alarm row to a reminder tied to its event through Owner_Id. Returns null when
        /// the query returns null or no rows, just as GetCalendarEventList does.
        /// </summary>
        public IList<BaseReminderRecord> GetCalendarReminderList()
        {
            IList<DBCalendarReminderItem> list = sqliteHelper.ExecuteDataList<DBCalendarReminderItem>("select ROWID as ID,Trigger_Date,Trigger_interval,Type,Owner_Id,Proximity,Disabled from Alarm");           

            if (list != null)
            {
                if (list.Count > 0)
                {
                    List<BaseReminderRecord> recordList = new List<BaseReminderRecord>(list.Count);

                    foreach (DBCalendarReminderItem item in list)
                    {
                        BaseReminderRecord record = new BaseReminderRecord();

                        record.id = item.ID;
                        record.calendarEventId = item.Owner_Id;
                        // Trigger_interval is stored in seconds and divided by 60, so 900 becomes
                        // 15 minutes.
                        record.minutes = item.Trigger_interval / 60;
                        recordList.Add(record);
                    }

                    return recordList;
                }
            }

            return null;
        }
       

        
        /// <summary>
        /// Run in this order as one batch by ClearAll. The condition rowid != 0 leaves only a row
        /// whose rowid is 0.
        /// </summary>
        private string[] cmdClearTable = new string[]
            {
                @"DELETE FROM 'Alarm' WHERE rowid != 0",
                @"DELETE FROM 'Attendee' WHERE rowid != 0",
                @"DELETE FROM 'CalDAVCouchedEvent' WHERE rowid != 0",
                @"DELETE FROM 'CalendarChanges' WHERE rowid != 0",
                @"DELETE FROM 'CalendarItem' WHERE rowid != 0",
                @"DELETE FROM 'CalendarStoreNotificationTable' WHERE rowid != 0",
                @"DELETE FROM 'Location' WHERE rowid != 0",
                @"DELETE FROM 'Participant' WHERE rowid != 0",
                @"DELETE FROM 'Recurrence' WHERE rowid != 0",
                @"DELETE FROM 'Store' WHERE rowid != 0",
                @"DELETE FROM 'Calendar' WHERE rowid != 0",
                
            };
        /// <summary>
        /// Sends the whole delete list through one ExecuteNonQuery call, then closes the
        /// connection. A nonnegative row count counts as success. An exception returns false and
        /// skips the Close call, which leaves closing to Dispose.
        /// </summary>
        public bool ClearAll()
        {
            try
            {
                int rowCount = sqliteHelper.ExecuteNonQuery(cmdClearTable, (SqliteParameter[])null);
                sqliteHelper.Close();
                return (rowCount >= 0 ? true : false);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts each calendar as a new Calendar row and saves under it the events whose
        /// CalendarId equals that calendar's incoming Id. A calendar or event whose insert returns
        /// 0 is skipped together with its children. The results of the child inserts are not acted
        /// on, so the method returns true unless an exception escapes.
        /// </summary>
        public bool SaveCalendar(ICalendarList calendarList, ICalendarEventList calendarEventList)
        {
            try
            {
                // The copy lets FindAll filter events for each calendar; an event whose CalendarId
                // matches no calendar in calendarList is never saved.
                List<ICalendarEvent> eventList = new List<ICalendarEvent>(calendarEventList);

                foreach (ICalendar calendar in calendarList)
                {
                    #region Save calendar and get save id
                    // Kept for matching events; the database assigns a different ROWID, which is
                    // returned as calDBID and used for every child row.
                    long calID = calendar.Id;
                    long calDBID = InsertCalendarTable(calendar);
                    // save calendar failed
                    if (calDBID == 0L)
                    {
                        continue;
                    }
                    #endregion

                    List<ICalendarEvent> calendarEvents = eventList.FindAll(delegate(ICalendarEvent cal) { return (cal.CalendarId == calID); });

                    foreach (ICalendarEvent calendarEvent in calendarEvents)
                    {
                        long itemDBID = InsertCalendarItemTable(calDBID, calendarEvent);
                        // save calendarEvent failed
                        if (itemDBID == 0L)
                        {
                            continue;
                        }

                        #region Save calendar
                        // Each of these inserts uses itemDBID as its owner, so the CalendarItem
                        // insert must succeed before any of them run.
                        bool recurrenceResult = InsertRecurrenceTable(itemDBID, calendarEvent);
                        bool bResult = InsertAlarmTable(itemDBID, calendarEvent);
                        bool occurrenceResult = InsertOccurrenceCacheTable(itemDBID, calDBID, calendarEvent);

                        long locationID = InsertLocationTable(itemDBID, calendarEvent);
                        if (locationID > 0)
                        {
                            // The format string uses only the second argument, so the row updated
                            // is the one whose ROWID equals itemDBID. locationID is passed but
                            // never used.
                            DataTable updateRet = sqliteHelper.ExecuteQuery(string.Format("update CalendarItem set external_tracking_status=5 where ROWID=({1})", locationID, itemDBID));
                        }
                        #endregion

                    }
                }

                return true;
            }
            catch (Exception exp)
            {
                Trace.WriteLine(exp);
                return false;
            }
            finally
            {
                // Runs on success and on failure alike, closing the helper after every save.
                sqliteHelper.Close();
            }
        }

        /// <summary>
        /// Inserts a calendar under store_id 1, with a new upper-case GUID as UUID and fixed flags,
        /// entity type and color. Returns the new ROWID from GetLastInsertRowId, or 0 when no row
        /// was inserted or an exception occurred; SaveCalendar treats 0 as failure.
        /// </summary>
        private long InsertCalendarTable(ICalendar iCalendar)
        {
            try
            {
                SqliteParameter paramTitle = new SqliteParameter("@title", iCalendar.Title);
                SqliteParameter paramUUID = new SqliteParameter("@uuid", System.Guid.NewGuid().ToString().ToUpper());

                string insertCommand = "INSERT INTO Calendar(store_id,title,flags,supported_entity_types,UUID,color,color_is_display) VALUES(1,@title,0,4,@uuid,'#1BADF8',1)";

                int rowCount = sqliteHelper.ExecuteNonQuery(insertCommand, paramTitle, paramUUID);
                if (rowCount > 0)
                {
                    return sqliteHelper.GetLastInsertRowId();
                }

                return 0L;
            }
            catch
            {
                return 0L;
            }
        }

        /// <summary>
        /// Inserts one event under calendarID and returns its ROWID, or 0 on failure. Start, end
        /// and creation times go through Utilities.ConvertToIOSDate, with the creation time taken
        /// from local DateTime.Now. unique_identifier and UUID each get their own new GUID.
        /// </summary>
        private long InsertCalendarItemTable(long calendarID, ICalendarEvent iCalendarEvent)
        {
            try
            {
                SqliteParameter paramSummary = new SqliteParameter("@summary", iCalendarEvent.Title);
                SqliteParameter paramDescription = new SqliteParameter("@description", iCalendarEvent.Description);
                SqliteParameter paramEndDate = new SqliteParameter("@end_date",Utilities.ConvertToIOSDate(iCalendarEvent.EndTime));
                SqliteParameter paramAllDay = new SqliteParameter("@all_day", iCalendarEvent.AllDay ? 1 : 0);
                SqliteParameter paramCalendarID = new SqliteParameter("@calendar_id", calendarID);
                SqliteParameter paramNotes = new SqliteParameter("@url", iCalendarEvent.Notes);

                SqliteParameter paramUniqueID = new SqliteParameter("@unique_identifier", System.Guid.NewGuid().ToString().ToUpper());
                // Set to 1 for every repeat type other than ctNever, whether or not a Recurrence
                // row is written later.
                SqliteParameter paramRecurrence = new SqliteParameter("@has_recurrences", iCalendarEvent.Repeat != CalendarEventRepeatType.ctNever ? 1 : 0);
                SqliteParameter paramAttendees = new SqliteParameter("@has_attendees", DbType.AnsiString);
                SqliteParameter paramUUID = new SqliteParameter("@UUID", System.Guid.NewGuid().ToString().ToUpper());
                SqliteParameter paramDueAllDay = new SqliteParameter("@due_all_day", DbType.AnsiString);
                SqliteParameter paramCreationDate = new SqliteParameter("@creation_date", Utilities.ConvertToIOSDate(System.DateTime.Now));

                SqliteParameter paramStartDate = new SqliteParameter("@start_date", Utilities.ConvertToIOSDate(iCalendarEvent.StartTime));

                string insertCommand = "INSERT INTO CalendarItem(summary,location_id,description,start_date,start_tz,end_date,all_day,calendar_id,orig_item_id,organizer_id,self_attendee_id, status,availability,privacy_level,url,sequence_num,birthday_id,modified_properties,external_tracking_status,unique_identifier,hidden, has_recurrences,has_attendees,UUID,entity_type,priority,due_all_day,creation_date) values(@summary,0,@description,@start_date,null,@end_date,@all_day,@calendar_id,0,0,0,0,0,0,@url,0,0,0,0,@unique_identifier,0, @has_recurrences,@has_attendees,@UUID,2,0,@due_all_day,@creation_date)";

                int rowCount = sqliteHelper.ExecuteNonQuery(insertCommand, paramSummary, paramDescription, paramEndDate, paramAllDay, paramCalendarID, paramNotes, paramUniqueID, paramRecurrence, paramAttendees, paramUUID, paramDueAllDay, paramCreationDate, paramStartDate);
                if (rowCount > 0)
                {
                    return sqliteHelper.GetLastInsertRowId();
                }

                return 0L;
            }
            catch
            {
                return 0L;
            }
        }

        /// <summary>
        /// Writes a Recurrence row only when the repeat type maps to a positive value; otherwise
        /// nothing is written and true is returned. A RepeatUntilTime of DateTime.MinValue stores
        /// NULL as end_date. The interval is 2 for ctBiWeekly and 1 for every other type, and
        /// week_start and count are fixed at 7 and 0.
        /// </summary>
        private bool InsertRecurrenceTable(long itemDBID, ICalendarEvent iCalendarEvent)
        {
            try
            {
                int repeatType = CalendarCommon.GetCalendarEventRepeatTypeValue(iCalendarEvent.Repeat);

                if (repeatType > 0)
                {
                    SqliteParameter paramFrequency = new SqliteParameter("@frequency", repeatType);
                    SqliteParameter paramEndDateTime = new SqliteParameter("@end_date");

                    if (iCalendarEvent.RepeatUntilTime == DateTime.MinValue)
                    {
                        paramEndDateTime.Value = System.DBNull.Value;
                    }
                    else
                    {
                        paramEndDateTime.Value = Utilities.ConvertToIOSDate(iCalendarEvent.RepeatUntilTime);
                    }
                    
                    SqliteParameter paramUUID = new SqliteParameter("@UUID", System.Guid.NewGuid().ToString().ToUpper());
                    SqliteParameter paramItemDBID = new SqliteParameter("@owner_id", itemDBID);
                    SqliteParameter paramInterval = new SqliteParameter("@interval", (iCalendarEvent.Repeat == CalendarEventRepeatType.ctBiWeekly ? 2 : 1) );

                    string insertCommand = "INSERT INTO Recurrence(frequency,interval,week_start,count,end_date,owner_id,UUID)  VALUES(@frequency,@interval,7,0,@end_date,@owner_id,@UUID)";

                    int rowCount = sqliteHelper.ExecuteNonQuery(insertCommand, paramFrequency, paramEndDateTime, paramUUID, paramItemDBID, paramInterval);
                    return (rowCount > 0 ? true : false);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts a Location row for every saved event, even when Place is null or empty, and
        /// returns its ROWID or 0 on failure.
        /// </summary>
        private long InsertLocationTable(long itemDBID, ICalendarEvent iCalendarEvent)
        {
            try
            {
                SqliteParameter paramTitle = new SqliteParameter("@title", iCalendarEvent.Place);
                SqliteParameter paramItemDBID = new SqliteParameter("@item_owner_id", itemDBID);

                string insertCommand = "INSERT INTO Location(title,item_owner_id,alarm_owner_id) VALUES(@title,@item_owner_id,0)";

                int rowCount = sqliteHelper.ExecuteNonQuery(insertCommand, paramTitle, paramItemDBID);
                if (rowCount > 0)
                {
                    return sqliteHelper.GetLastInsertRowId();
                }

                return 0L;
            }
            catch
            {
                return 0L;
            }
        }


        /// <summary>
        /// Inserts one Alarm row per reminder and returns true only if every insert affected a row.
        /// A null or empty reminder list writes nothing and returns true, and an exception returns
        /// false.
        /// </summary>
        private bool InsertAlarmTable(long itemDBID, ICalendarEvent iCalendarEvent)
        {
            try
            {
                bool ret = true;

                if (iCalendarEvent.Reminders != null)
                {
                    if (iCalendarEvent.Reminders.Count > 0)
                    {
                        foreach (ICalendarReminderItem reminder in iCalendarEvent.Reminders)
                        {
                            // Minutes become seconds through a long multiplication, so 15 minutes
                            // is stored as 900.
                            SqliteParameter paramMinutes = new SqliteParameter("@trigger_interval", reminder.Minutes * 60L);
                            SqliteParameter paramItemDBID = new SqliteParameter("@owner_id", itemDBID);
                            SqliteParameter paramUUID = new SqliteParameter("@UUID", System.Guid.NewGuid().ToString().ToUpper());

                            // The same new GUID fills both external_id and UUID.
                            string insertCommand = "INSERT INTO Alarm(trigger_interval,type,owner_id,external_id,UUID,proximity,disabled,location_id)  VALUES(@trigger_interval,0,@owner_id,@UUID,@UUID,0,0,0)";

                            int rowCount = sqliteHelper.ExecuteNonQuery(insertCommand, paramMinutes, paramItemDBID, paramUUID);

                            ret = ret & (rowCount > 0 ? true : false);
                        }
                    }
                }

                return ret;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Fills OccurrenceCache with the occurrences of a repeating event. Start and end move
        /// forward together by the repeat step until the start date passes the until date, which is
        /// capped at two years from today. A repeating event always gets at least one row, for its
        /// first occurrence; an event that does not repeat returns true and writes nothing.
        /// </summary>
        private bool InsertOccurrenceCacheTable(long itemDBID, long calDBID, ICalendarEvent iCalendarEvent)
        {
            try
            {           
                int repeatType = CalendarCommon.GetCalendarEventRepeatTypeValue(iCalendarEvent.Repeat);
                // no repeat event
                if (repeatType == 0)
                {
                    return true;
                }

                DateTime startTime = iCalendarEvent.StartTime;
                DateTime endTime = iCalendarEvent.EndTime;

                // repeat until time
                DateTime repeatUntilTime = DateTime.Now;            

                // Without an until time, repeatUntilTime is MinValue, so the loop condition fails
                // after the first pass and only one row is written.
                if (iCalendarEvent.Repeat == CalendarEventRepeatType.ctNever || iCalendarEvent.RepeatUntilTime == DateTime.MinValue)
                {
                    repeatUntilTime = DateTime.MinValue;                
                }
                else
                {
                    repeatUntilTime = iCalendarEvent.RepeatUntilTime.Date;
                }

                DateTime today = DateTime.Today;
                // if cycle time is long than two years, then cycle two years from now
                if (repeatUntilTime > today.AddYears(2)) repeatUntilTime = today.AddYears(2);

                bool ret = true;               

                SqliteParameter prarmCalendarID = new SqliteParameter("@calendar_id", calDBID);
                SqliteParameter prarmEventID = new SqliteParameter("@event_id", itemDBID);
                // The calendar, event and occurrence_date parameters are reused for every row, and
                // occurrence_date is always NULL; the date parameters are rebuilt on each pass.
                SqliteParameter prarmOccurrenceDate = new SqliteParameter("@occurrence_date", DBNull.Value);


                do
                {
                    // day holds the midnight of the occurrence start, so for a daily event each
                    // row's day is one day later than the previous row's.
                    SqliteParameter prarmDay = new SqliteParameter("@day", Utilities.ConvertToIOSDate(startTime.Date));
                    SqliteParameter prarmStartTime = new SqliteParameter("@occurrence_start_date", Utilities.ConvertToIOSDate(startTime));
                    SqliteParameter prarmEndTime = new SqliteParameter("@occurrence_end_date", Utilities.ConvertToIOSDate(endTime));

                    string insertCommand = "INSERT INTO OccurrenceCache(day,event_id,calendar_id,store_id,occurrence_date,occurrence_start_date,occurrence_end_date)  VALUES(@day,@event_id,@calendar_id,1,@occurrence_date,@occurrence_start_date,@occurrence_end_date)";

                    int rowCount = sqliteHelper.ExecuteNonQuery(insertCommand, prarmDay, prarmCalendarID, prarmEventID, prarmOccurrenceDate, prarmStartTime, prarmEndTime);
                    ret = ret & (rowCount > 0 ? true : false);

                    bool isBreak = false;

                    switch (iCalendarEvent.Repeat)
                    {
                        case CalendarEventRepeatType.ctDaily:
                            startTime = startTime.AddDays(1);
                            endTime = endTime.AddDays(1);
                            break;
                        case CalendarEventRepeatType.ctWeekly:
                            startTime = startTime.AddDays(7);
                            endTime = endTime.AddDays(7);
                            break;
                        case CalendarEventRepeatType.ctBiWeekly:
                            startTime = startTime.AddDays(14);
                            endTime = endTime.AddDays(14);
                            break;
                        case CalendarEventRepeatType.ctMonthly:
                            // AddMonths clamps to the last day of the month, so a start on the
                            // 31st moves to an earlier day in shorter months and stays on that day
                            // afterwards.
                            startTime = startTime.AddMonths(1);
                            endTime = endTime.AddMonths(1);
                            break;
                        case CalendarEventRepeatType.ctYearly:
                            startTime = startTime.AddYears(1);
                            endTime = endTime.AddYears(1);
                            break;
                        // ctCustom, and any type not listed above, stops after the first row
                        // because no step size is defined for it.
                        default:
                            isBreak = true;
                            break;
                    }
                    
                    if (isBreak)
                    {
                        break;
                    }

                } while (startTime.Date <= repeatUntilTime.Date);

                return ret;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the helper only if it was created and its connection is not already closed.
        /// </summary>
        public void Dispose()
        {
            if (this._sqliteHelper != null && this._sqliteHelper.Connection.State != System.Data.ConnectionState.Closed)
            {
                this._sqliteHelper.Close();
            }
        }
        #endregion
    }

}
