/*
 * Maps recurrence frequencies between numeric codes, uppercase keywords and
 * CalendarEventRepeatType, URL-decodes text with %XX and %uXXXX escapes, and loads calendars,
 * events and reminders from an iOS calendar database into a device's collections. DBCalendarEvent
 * and DBCalendarReminderItem are plain row holders with public fields. CalendarDBParseTask runs as
 * an AsyncTask that opens a CalendarDB and then parses calendars, events and reminders, in that
 * order. Events are kept only when their calendar is already in device.Calendars, and reminders
 * attach only to events already in device.Events. Calendars and events whose id is already present
 * are skipped, so running the task again adds no duplicates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZALRELIN.Device;
using System.Data;

namespace Syromex.IOSDatabase.Calendars
{
    using Mono.Data.Sqlite;
    using System;
    using System.Collections.Generic;
    using ZALRELIN.Device;

    //calendar table
    class DBCalendarEvent
    {
        /// <summary>
        /// Row holder with only public fields and no logic; unset fields keep the language defaults
        /// of zero or null.
        /// </summary>
        public int ID;
        public int calendar_id;
        public string calendarName;

        public string summary;
        public string description;
        public string start_tz;
        public string start_date;
        public string end_date;
        public int all_day;

        public string url;

        public int birthday_id;
        public int hidden;

        public int has_recurrences;
        public int has_attendees;
        public int priority;
        public double due_date;
        public int due_all_day;
        public double completion_date;
       
        //Application Helper EXTRAS.DB
        public string Location;
        public string LocationAddress;
        public int Frequency;
        public int Interval;
        public string Recurrence_End_Date;

        // Calendar.sqlitedb Recurrence Event
        public string recurrence_cached_end_date;
        public string recurrence_cached_end_date_tz;
        public int orig_item_id;

        public string orig_date;

        public int Recurrence_Cout;
        public int weekStart;
        public string specifier;
        public int availability;

    }

    /// <summary>
    /// Reminder row that adds its own ID, trigger values, owner id and disabled flag to the members
    /// inherited from BaseReminderRecord.
    /// </summary>
    class DBCalendarReminderItem : BaseReminderRecord
    {
        public int ID;
        public double Trigger_Date;
        public int Trigger_interval;
        public int Owner_Id;
        public int Disabled;
    }
}

namespace Syromex.IOSDatabase.Calendars
{
    /// <summary>
    /// Static helpers shared by the calendar code: database file names, repeat-type conversions in
    /// both directions, and URL decoding.
    /// </summary>
    public class CalendarCommon
    {
        public const string CALENDARDB = "Calendar.sqlitedb";
        public const string EXTRASDB = "Extras.db";

        /// <summary>
        /// Uppercase Monday-to-Friday codes. The string overload of GetCalendarEventRepeatType
        /// checks each upper-cased byday entry against this list.
        /// </summary>
        public static string[] WORKINGDAYS = new string[] {
        "MO","TU","WE","TH","FR"};

        /// <summary>
        /// Turns a numeric frequency into a repeat type. For example, frequency 2 with interval 1
        /// and specifier "MO,TU,WE,TH,FR" gives WeekDays, while frequency 2 with interval 2 gives
        /// Fortnightly whatever the specifier is. The specifier must match that exact string, with
        /// the same order and no spaces.
        /// </summary>
        public static CalendarEventRepeatType GetCalendarEventRepeatType(int frequencyValue, int interval = 1, string specifier = "")
        {
            CalendarEventRepeatType repeat = CalendarEventRepeatType.Null;
            //                  Frequency:  -1 - none,1 - daily, 2 - weekly, 3 - monthly, 4 - yearly
            //                  internval:  Value will be 1,2,3....
            //                  specifier:  SU,MO,TU,WE,TH,FR,SA

            switch (frequencyValue)
            {
                case 1:
                    repeat = CalendarEventRepeatType.Daily;
                    break;
                case 2:

                    // Interval is tested before specifier, so a two-week rule on weekdays still
                    // comes out as Fortnightly.
                    if (interval == 2)
                    {
                        repeat = CalendarEventRepeatType.Fortnightly;
                    }
                    else if (specifier == "MO,TU,WE,TH,FR")
                    {
                        repeat = CalendarEventRepeatType.WeekDays;
                    }
                    else
                    {
                        repeat = CalendarEventRepeatType.Weekly;
                    }
                    break;
                case 3:
                    repeat = CalendarEventRepeatType.Monthly;
                    break;
                case 4:
                    repeat = CalendarEventRepeatType.Yearly;
                    break;
                // Covers -1 (none), 0 and any other code outside 1 to 4.
                default:
                    repeat = CalendarEventRepeatType.Null;
                    break;
            }
            return repeat;
        }

        /// <summary>
        /// String counterpart of the numeric overload. Frequency keywords are compared
        /// case-sensitively, so "weekly" in lower case gives Null. For WEEKLY, interval 2 gives
        /// Fortnightly. Interval 1 gives Weekly unless both arrays have exactly five entries, in
        /// which case the day codes decide.
        /// </summary>
        public static CalendarEventRepeatType GetCalendarEventRepeatType(string frequency, int interval = 1, string[] days = null, int[] daysfreq = null)
        {
            CalendarEventRepeatType repeat = CalendarEventRepeatType.Null;
            //                  Frequency:  DAILY,WEEKLY,MONTHLY,YEARLY
            //                  internval:  Value will be 1,2,3....
            //                  byday: days MO,TU,WE,TH,FR,SA,SU

            if (!string.IsNullOrEmpty(frequency))
            {
                if (frequency == "DAILY")
                {
                    repeat = CalendarEventRepeatType.Daily;
                }
                else if (frequency == "WEEKLY")
                {
                    if (interval == 2)
                    {
                        repeat = CalendarEventRepeatType.Fortnightly;
                    }
                    else if (interval == 1)
                    {
                        // Only the length of daysfreq is checked; its values are never read.
                        if ((days != null && days.Length == 5) && (daysfreq != null && daysfreq.Length == 5))
                        {
                            bool tmpIsWeekDays = true;
                            var l = new List<string>(WORKINGDAYS);
                            foreach (var day in days)
                            {
                                // A null entry fails the test, and ToUpper lets lower-case codes
                                // such as "mo" match WORKINGDAYS.
                                if (day == null || !l.Contains(day.ToUpper()))
                                {
                                    tmpIsWeekDays = false;
                                    break;
                                }
                            }
                            if (tmpIsWeekDays)
                            repeat = CalendarEventRepeatType.WeekDays;
                        }
                        else
                        {
                            repeat = CalendarEventRepeatType.Weekly;
                        }
                    }
                }
                else if (frequency == "MONTHLY")
                {
                    repeat = CalendarEventRepeatType.Monthly;
                }
                else if (frequency == "YEARLY")
                {
                    repeat = CalendarEventRepeatType.Yearly;
                }
                else
                {
                    repeat = CalendarEventRepeatType.Null;
                }

            }
            else
            {
                repeat = CalendarEventRepeatType.Null;
            }

            return repeat;
        }

        /// <summary>
        /// Inverse of the numeric overload: Daily gives 1, Weekly 2, Monthly 3 and Yearly 4. Null
        /// and any unlisted value give 0, which the numeric overload maps back to Null.
        /// </summary>
        public static int GetCalendarEventRepeatTypeValue(CalendarEventRepeatType repeat)
        {

            int frequencyValue = 0;
            switch (repeat)
            {
                case CalendarEventRepeatType.Daily:
                    frequencyValue = 1;
                    break;
                // Fortnightly maps back to weekly frequency 2, so the interval has to be stored
                // separately for it to round-trip. WeekDays also maps to weekly frequency 2, as in
                // the string mapping below.
                case CalendarEventRepeatType.Weekly:
                case CalendarEventRepeatType.Fortnightly:
                case CalendarEventRepeatType.WeekDays:
                    frequencyValue = 2;
                    break;
                case CalendarEventRepeatType.Monthly:
                    frequencyValue = 3;
                    break;
                case CalendarEventRepeatType.Yearly:
                    frequencyValue = 4;
                    break;
                default:
                    frequencyValue = 0;
                    break;
            }
            return frequencyValue;
        }

        /// <summary>
        /// Inverse of the string overload. Weekly, Fortnightly and WeekDays all give "WEEKLY", so
        /// interval and byday days have to travel separately to tell them apart. Null gives an
        /// empty string, which the string overload maps back to Null.
        /// </summary>
        public static string GetCalendarEventRepeatString(CalendarEventRepeatType repeat)
        {
            string repeat_str = string.Empty;
            switch (repeat)
            {
                case CalendarEventRepeatType.Daily:
                    repeat_str = "DAILY";
                    break;
                case CalendarEventRepeatType.Fortnightly:
                case CalendarEventRepeatType.WeekDays:
                case CalendarEventRepeatType.Weekly:
                    repeat_str = "WEEKLY";
                    break;
                case CalendarEventRepeatType.Monthly:
                    repeat_str = "MONTHLY";
                    break;
                case CalendarEventRepeatType.Yearly:
                    repeat_str = "YEARLY";
                    break;
                default:
                    repeat_str = string.Empty;
                    break;
            }
            return repeat_str;
        }

        /// <summary>
        /// Returns the value of one hexadecimal digit, or -1 for any other character. For example,
        /// '7' gives 7, 'b' gives 11 and 'F' gives 15. Callers treat a negative result as a
        /// malformed escape.
        /// </summary>
        private static int GetIntValue(char ch)
        {
            if (ch >= '0')
            {
                if (ch <= '9')
                {
                    return ((int)(ch - '0'));
                }
            }
            if ((ch >= 'a') && (ch <= 'f'))
            {
                return ((int)((ch - 'a') + 10));
            }
            if ((ch >= 'A') && (ch <= 'F'))
            {
                return ((int)((ch - 'A') + 10));
            }
            return -1;
        }

        /// <summary>
        /// Decodes form-style URL text in one pass. '+' becomes a space, %XX adds a raw byte, and
        /// %uXXXX adds a UTF-16 code unit directly. Runs of bytes are decoded together with the
        /// given encoding, so in UTF-8 the input "%C3%A9" becomes the single character 'é'. A null
        /// or empty input is returned unchanged.
        /// </summary>
        public static string UrlDecode(string encodeStr, System.Text.Encoding encoding)
        {
            if (string.IsNullOrEmpty(encodeStr))
            {
                return encodeStr;
            }
            // Both decoder buffers are sized to the input length, because each input character
            // adds at most one byte or char.
            int length = encodeStr.Length;
            UrlDecoder decoder = new UrlDecoder(length, encoding);
            for (int i = 0; i < length; i++)
            {
                char ch = encodeStr[i];
                if (ch == '+')
                {
                    ch = ' ';
                }
                else if ((ch == '%') && (i < (length - 2)))
                {
                    // The test i < length - 5 guarantees four characters after "%u". If fewer
                    // follow, the code skips the two-digit branch and the '%' is kept literally.
                    if ((encodeStr[i + 1] == 'u') && (i < (length - 5)))
                    {
                        int digit1 = GetIntValue(encodeStr[i + 2]);
                        int digit2 = GetIntValue(encodeStr[i + 3]);
                        int digit3 = GetIntValue(encodeStr[i + 4]);
                        int digit4 = GetIntValue(encodeStr[i + 5]);
                        if ((((digit1 >= 0) && (digit2 >= 0)) && (digit3 >= 0)) && (digit4 >= 0))
                        {
                            // Combines four hex digits into one UTF-16 unit. For example, "%u00e9"
                            // gives 0x00E9. Skipping five more characters moves i past the whole
                            // escape.
                            ch = (char)((((digit1 << 12) | (digit2 << 8)) | (digit3 << 4)) | digit4);
                            i += 5;
                            decoder.AddChar(ch);
                            continue;
                        }
                    }
                    else
                    {
                        int high = GetIntValue(encodeStr[i + 1]);
                        int low = GetIntValue(encodeStr[i + 2]);
                        if ((high >= 0) && (low >= 0))
                        {
                            // For example, "%2F" gives high 2 and low 15, so the byte is 0x2F.
                            byte b = (byte)((high << 4) | low);
                            i += 2;
                            decoder.AddByte(b);
                            continue;
                        }
                    }
                }
                // ASCII characters, those below 0x80, go into the byte buffer so they decode in
                // sequence with any pending escaped bytes. Any other character goes through
                // AddChar, which first flushes the pending bytes.
                if ((ch & 0xff80) == 0)
                {
                    decoder.AddByte((byte)ch);
                }
                else
                {
                    decoder.AddChar(ch);
                }
            }
            return decoder.GetString();
        }

        /// <summary>
        /// Collects the output as a mix of raw bytes and chars while keeping their order. A run of
        /// bytes is turned into chars only when a char is added or when GetString is called.
        /// </summary>
        class UrlDecoder
        {
            private int _bufferSize;

            /// <summary>
            /// Allocated on the first AddByte, so input with no bytes never creates it.
            /// </summary>
            private byte[] _byteBuffer;

            private char[] _charBuffer;

            private System.Text.Encoding _encoding;

            private int _numBytes;

            private int _numChars;

            internal UrlDecoder(int bufferSize, System.Text.Encoding encoding)
            {
                this._bufferSize = bufferSize;
                this._encoding = encoding;
                this._charBuffer = new char[bufferSize];
            }

            internal void AddByte(byte b)
            {
                if (this._byteBuffer == null)
                {
                    this._byteBuffer = new byte[this._bufferSize];
                }
                // No bounds check is done here; capacity rests on the buffer size being the input
                // length.
                this._byteBuffer[this._numBytes++] = b;
            }

            internal void AddChar(char ch)
            {
                // Pending bytes are decoded before the char is appended, so output order follows
                // input order.
                if (this._numBytes > 0)
                {
                    this.FlushBytes();
                }
                this._charBuffer[this._numChars++] = ch;
            }

            private void FlushBytes()
            {
                if (this._numBytes > 0)
                {
                    // GetChars writes the decoded chars into _charBuffer starting at _numChars and
                    // returns how many it wrote, which advances the count.
                    this._numChars += this._encoding.GetChars(this._byteBuffer, 0, this._numBytes, this._charBuffer, this._numChars);
                    this._numBytes = 0;
                }
            }

            /// <summary>
            /// Flushes any trailing bytes before building the string, and returns an empty string
            /// when nothing was added.
            /// </summary>
            internal string GetString()
            {
                if (this._numBytes > 0)
                {
                    this.FlushBytes();
                }
                if (this._numChars > 0)
                {
                    return new string(this._charBuffer, 0, this._numChars);
                }
                return string.Empty;
            }
        } 

    }

    /// <summary>
    /// calendar database parse task
    /// </summary>
    /// <typeparam name="T">calendar object type</typeparam>
    /// <typeparam name="T1">calendar event object type</typeparam>
    /// <typeparam name="T2">calendar reminder list type</typeparam>
    public class CalendarDBParseTask<T, T1, T2> : AsyncTask
    {
        /// <summary>
        /// Manager whose Calendars and Events collections this task fills and searches by id.
        /// </summary>
        ICalendarManager device;
        Version osVersion;
        string dbPath;

        /// <summary>
        /// Only stores its arguments; the database is not opened until OnWork runs.
        /// </summary>
        public CalendarDBParseTask(ICalendarManager owner, Version osVersion, string dbPath)
        {
            this.device = owner;
            this.osVersion = osVersion;
            this.dbPath = dbPath;
        }

        /// <summary>
        /// Ignores workUserState; the result is that of ParseCalendar.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            return this.ParseCalendar();
        }

        /// <summary>
        /// Each parse step catches its own exceptions, so this returns false only when opening or
        /// disposing CalendarDB throws. Calendars must be parsed before events, and events before
        /// reminders, because each step looks up what the previous one added to the device.
        /// </summary>
        private bool ParseCalendar()
        {
            try
            {
                // The using block disposes the database after all three steps, even when one of
                // them throws.
                using (ICalendarDB sqliteDB = new CalendarDB(this.osVersion, this.dbPath))
                {
                    bool success = this.ParseCalendarAccount(sqliteDB);
                    success = ParseCalendarEvent(sqliteDB);
                    success = ParseCalendarReminder(sqliteDB);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds each calendar row whose id is not yet in device.Calendars. Each new T is built
        /// through a constructor that takes the device, and the row becomes its Record. If T has no
        /// such constructor, or does not derive from BaseCalendar&lt;BaseCalendarRecord&gt;, the
        /// exception is caught and the rest of the list is skipped. Calendars added before the
        /// failure stay on the device.
        /// </summary>
        private bool ParseCalendarAccount(ICalendarDB sqliteDB)
        {
            try
            {
                var contacts = sqliteDB.GetCalendarList();
                if (contacts != null && contacts.Count > 0)
                {
                    foreach (var item in contacts)
                    {
                        var cached = device.Calendars.Find(item.id);
                        if (cached != null)
                        {
                            continue;
                        }

                        T newItem = (T)Activator.CreateInstance(typeof(T), device);
                        (newItem as BaseCalendar<BaseCalendarRecord>).Record = item;
                        device.Calendars.Add(newItem as ICalendar);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern for events, using a constructor of T1 that takes the device. An event row
        /// is dropped when its CalendarId is not already in device.Calendars, which is why
        /// calendars are parsed first.
        /// </summary>
        private bool ParseCalendarEvent(ICalendarDB sqliteDB)
        {
            try
            {
                var contacts = sqliteDB.GetCalendarEventList();
                if (contacts != null && contacts.Count > 0)
                {
                    foreach (var item in contacts)
                    {
                        int calendarId = item.CalendarId;
                        var account = device.Calendars.Find(calendarId);
                        if (account == null)
                        {
                            continue;
                        }

                        var cached = device.Events.Find(item.Id);
                        if (cached != null)
                        {
                            continue;
                        }

                        /*
                         * Add Local Event;
                        */
                        T1 newItem = (T1)Activator.CreateInstance(typeof(T1), device);
                        (newItem as BaseCalendarEvent<BaseCalendarEventRecord>).Record = item;
                        device.Events.Add(newItem as ICalendarEvent);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Fills reminders only for device events that have none yet, so events that already have
        /// reminders are left as they are and a rerun adds no duplicates. Every event is matched
        /// against every reminder row. Events added by earlier runs are included, because the loop
        /// walks the whole device.Events collection.
        /// </summary>
        private bool ParseCalendarReminder(ICalendarDB sqliteDB)
        {
            try
            {
                var reminders = sqliteDB.GetCalendarReminderList();
                if (reminders != null && reminders.Count > 0)
                {
                    foreach (var item in device.Events)
                    {
                        // ignore those have been set reminders
                        if (item.Reminders != null && item.Reminders.Count > 0)
                        {
                            continue;
                        }

                        // Creates an empty list of type T2 through its parameterless constructor
                        // and assigns it through the event's Record before any offsets are added.
                        if (item.Reminders == null)
                        {
                            (item.Record as BaseCalendarEventRecord).Reminders = (ICalendarReminderList)Activator.CreateInstance(typeof(T2), new object[] { });
                        }

                        // search specific event's reminder and set its value
                        foreach (var reminder in reminders)
                        {
                            if (reminder.calendarEventId == item.Id)
                            {
                                // Stores the offset as a negative number, so a reminder row with
                                // minutes 15 adds -15 to the event's list.
                                item.Reminders.Add(0 - reminder.minutes);
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
