/*
 * Converts calendar events between in-memory objects and the CalendarEventNode packets exchanged
 * with an Android device, and builds the IQ tasks that push additions, updates and removals.
 * CalendarEvent wraps a CalRecord. Reading goes through CalRecord.FromNode, which first decodes
 * the rrule recurrence string. Saving calls ToNode to encode the fields, the changed reminders and
 * attendees, and the alert times, then sends the node in an IQ set packet. On a successful reply,
 * OnAddItem swaps temporary ids for device ids and accepts changes. Times on the wire are
 * milliseconds since 1970 UTC.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;
using System.Xml.Serialization;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Android {
    /// <summary>
    /// A calendar event whose fields live in a CalRecord. It is tied to the CalendarManager that
    /// supplies the session and the shared event list, and it owns the reminder and attendee lists
    /// it sends with each save.
    /// </summary>
    internal class CalendarEvent : BaseCalendarEvent<CalendarEvent.CalRecord>, ICalendarEvent, IAssignable<ICalendarEvent> {

        /// <summary>
        /// Supplies the Session that Save starts its task on, and the Events list that OnAddItem
        /// scans when the device renumbers an event.
        /// </summary>
        private CalendarManager owner;

        /// <summary>
        /// Both constructors store this same instance in Record.Reminders, so changes made through
        /// either reference reach the one list that ToNode and OnAddItem use.
        /// </summary>
        private CalendarReminderList reminders;

        /// <summary>
        /// Shared with Record.Attendees in the same way as the reminder list.
        /// </summary>
        private CalendarAtteneesList attendees;

        #region Initialize

        /// <summary>
        /// Builds an event from a device node. Scalar fields are read first by Record.FromNode,
        /// then the node's reminder and attendee arrays are wrapped in lists whose items start in
        /// their accepted state.
        /// </summary>
        internal CalendarEvent(CalendarManager owner, CalendarEventNode node)
        {

            this.owner = owner;

            // FromNode catches and logs its own errors, so a malformed node gives a partly filled
            // record here instead of an exception.
            Record.FromNode(node);

            //转换Reminder

            reminders = new CalendarReminderList(node.reminders);

            //转换Attendee

            attendees = new CalendarAtteneesList(node.attendees);

            // Putting the lists into the record lets CalRecord.ToNode set hasalarm from the
            // reminder count.
            Record.Reminders = reminders;

            Record.Attendees = attendees;
        }

        /// <summary>
        /// Builds a new local event with empty reminder and attendee lists, ready to be filled and
        /// saved as an addition.
        /// </summary>
        internal CalendarEvent(CalendarManager owner)
        {
            this.owner = owner;

            reminders = new CalendarReminderList(null);

            attendees = new CalendarAtteneesList(null);

            Record.Reminders = reminders;

            Record.Attendees = attendees;

            // The id is a non-negative int from a Random seeded with a new Guid's hash. It stands
            // in locally until OnAddItem receives the id assigned by the device.
            Record.Id = new Random(Guid.NewGuid().GetHashCode()).Next();

            // Assign treats a zero Duration on its source as a cue to derive the duration from
            // EndTime minus StartTime.
            Record.Duration = TimeSpan.Zero;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 保存日程(提交修改内容)
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // GetSaveTask returns null when nothing has to be sent. In that case no task is
            // started and Save returns null, so callers must handle a null task.
            IQQueryTask task = GetSaveTask(completed, userState);
            if (task != null)
            {
                task.Start(owner.Session);
            }
            return task;
        }

        /// <summary>
        /// 获取保存日程的 IQQueryTask
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            // Picks the device action from the tracked state. Add sends add and Change sends
            // update, both with OnAddItem as the reply handler. Remove sends remove with no
            // handler. Any other state returns null.
            switch (ItemState)
            {
                case DataItemState.Add:
                    return GetSaveTask(MediaAction.add, OnAddItem, completed, userState);
                case DataItemState.Remove:
                    // A removed event with Id 0 sends no packet. It only accepts its changes
                    // locally and reports a succeeded Delete to completed, and the method then
                    // returns null.
                    if (Id == 0)
                    {
                        this.AcceptChanges();

                        if (completed != null)
                        {
                            completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Succeeded, 0, string.Empty, SyncItemAction.Delete));
                        }
                    }
                    else
                        return GetSaveTask(MediaAction.remove, null, completed, userState);
                    break;

                case DataItemState.Change:
                    return GetSaveTask(MediaAction.update, OnAddItem, completed, userState);
            }
            return null;
        }

        /// <summary>
        /// Wraps the node that ToNode builds for the current ItemState in an IQ set packet. The
        /// DataItemIQQueryTask carries the reply callback, the completion handler and the user
        /// state.
        /// </summary>
        private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
        {
            IQPacket packet = new IQPacket(IQPacketType.set, new CalendarEventQuery(action, this.ToNode()));

            return new DataItemIQQueryTask(this, packet, callback, completed, userState);
        }

        CalendarEvent GetCalendarEventByOriginID(int id)
        {
            CalendarEvent cal = null;
            if (owner.Events != null)
            {
                foreach (ICalendarEvent calendar in owner.Events)
                {
                    if (calendar.OriginID == id)
                    {
                        cal = calendar as CalendarEvent;
                        break;
                    }
                }
            }
            return cal;
        }
        /// <summary>
        /// Handles the device reply to an add or update. Only a reply of type response is acted on.
        /// Any other reply leaves the event and both of its lists with their pending changes.
        /// </summary>
        private void OnAddItem(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                CalendarEventResponse response = e.GetResponse<CalendarEventResponse>();
                if (response.items != null)
                {
                    foreach (CalendarEventNode item in response.items)
                    {
                        // Reply items with id 0 are skipped entirely, including their attendee
                        // ids.
                        if (item.id != 0)
                        {
                            // When the device maps an old id to a new one, every event in the
                            // manager whose OriginID equals the old id is moved to the new id.
                            // After that, this event's record takes the new id.
                            if (item.oldid != 0 && item.id != 0)
                            {
                                if (owner.Events != null)
                                {
                                    foreach (ICalendarEvent calendar in owner.Events)
                                    {
                                        CalendarEvent cal = calendar as CalendarEvent;
                                        if (cal != null && cal.OriginID == item.oldid)
                                        {
                                            cal.OriginID = item.id;
                                        }
                                    }
                                }
                                Record.Id = item.id;
                            }
                            if (item.attendees != null)
                            {
                                foreach (CalendarAttendeeNode ca in item.attendees)
                                {
                                    // Each attendee that the device reports with an old id is
                                    // found in the local list by that id, and the id is replaced
                                    // with the device's id.
                                    if (ca.oldid != 0)
                                    {
                                        CalendarAttendeeItem ai = attendees.Find(ca.oldid);

                                        ai.Record.id = ca.id;
                                    }
                                }
                            }
                        }
                    }
                }
                // Changes are accepted last, after every id has been remapped. Acceptance covers
                // both lists as well as the event itself.
                reminders.AcceptChanges();
                attendees.AcceptChanges();
                this.AcceptChanges();
            }
        }

        /// <summary>
        /// Builds the node sent to the device. Scalar fields come from CalRecord.ToNode. For Add
        /// and Change, the node also gets the reminder and attendee nodes for this state plus one
        /// alert time per reminder node. For Remove, it carries only what the record writes for
        /// that state.
        /// </summary>
        public CalendarEventNode ToNode()
        {
            CalendarEventNode node = Record.ToNode(this.ItemState);
            switch (ItemState)
            {
                case DataItemState.Add:
                case DataItemState.Change:
                    node.reminders = reminders.ToNode(this.ItemState);
                    node.attendees = attendees.ToNode(this.ItemState);
                    // reminders.ToNode returns an empty array rather than null when no reminder is
                    // returned for this state. In that case alerts are left unset.
                    if (node.reminders != null && node.reminders.Length > 0)
                    {
                        List<CalendarAlertTimeNode> ninst = new List<CalendarAlertTimeNode>();
                        foreach (CalendarReminderNode item in node.reminders)
                        {
                            DateTime dt = this.StartTime.AddMinutes(0 - item.minutes);
                            // Each alert fires the reminder's minutes before the start. A UTC result
                            // is kept as it is, any other is treated as local time, and it
                            // is sent as UTC milliseconds. For a
                            // 15-minute reminder on a 09:00 start, the alert is 08:45.
                            long atime = AndroidUtils.DateTimeToUTC(dt.Kind == DateTimeKind.Utc ? dt : new DateTime(dt.Ticks, DateTimeKind.Local));
                            ninst.Add(new CalendarAlertTimeNode
                                {
                                    alarmtime = atime
                                });
                        }
                        node.alerts = ninst.ToArray();
                    }
                    break;
            }
            return node;
        }
        #endregion

        #region ICalendarEvent Members

        /// <summary>
        /// 分配属性值
        /// </summary>
        /// <param name="source">数据源</param>
        public void Assign(ICalendarEvent source)
        {
            // Copies every field from another event. A null source leaves this event unchanged.
            if (source != null)
            {
                this.CalendarName = source.CalendarName;
                this.TimeZone     = source.TimeZone;
                // A source with zero Duration gets one derived from its times. For example, a
                // 09:00 start and a 10:30 end give 1 hour 30 minutes.
                if (source.Duration == TimeSpan.Zero)
                {
                    this.Duration = source.EndTime - source.StartTime;
                }
                else
                {
                    this.Duration = source.Duration;
                }

                this.Sduration = source.Sduration;
                this.CalendarId         = source.CalendarId;
                // The Id is copied too, so this object then carries the source's id in place of
                // the random one set by the constructor.
                this.Id                 = source.Id;

                this.CalendarName       = source.CalendarName;
                this.AccountName        = source.AccountName;
                this.AccountType        = source.AccountType;
                this.RepeatUntilTime    = source.RepeatUntilTime;
                this.IsTransparency     = source.IsTransparency;
                this.Place              = source.Place;
                this.Description        = source.Description;
                this.EndTime            = source.EndTime;
                this.AllDay             = source.AllDay;
                this.HasAlarm           = source.HasAlarm;
                this.Notes              = source.Notes;
                this.Repeat             = source.Repeat;
                this.StartTime          = source.StartTime;
                this.Status             = source.Status;
                this.Title              = source.Title;
                this.Visibility         = source.Visibility;
                this.Interval           = source.Interval;
                this.RepeatCount        = source.RepeatCount;
                // Always set to false here, whatever the source holds. The field defaults to true.
                this.IsRealCalendarID   = false;
                this.OriginID           = source.OriginID;
                this.OriginDate         = source.OriginDate;
                this.RepeatByDay        = source.RepeatByDay;
                // Source reminders are appended as new items with fresh random ids, and negative
                // minutes are clamped to 0. Items already in this event's lists stay, so the
                // copies are added after them.
                if (source.Reminders != null)
                {
                    foreach (ICalendarReminderItem item in source.Reminders)
                    {
                        long minutes = item.Minutes > 0 ? item.Minutes : 0;
                        reminders.Add(new CalendarReminderItem(minutes));
                    }
                }
                // Attendees are appended the same way, copying only name and email. The source
                // attendee ids are not kept.
                if (source.Attendees != null)
                {
                    foreach (ICalendarAttendeeItem item in source.Attendees)
                    {
                        attendees.Add(new CalendarAttendeeItem(item.Name, item.Email));
                    }
                }
            }
        }
        /// <summary>
        /// Defaults to true. The only change shown is in Assign, which sets it to false.
        /// </summary>
        private bool isRealCalendarID = true;
        public bool IsRealCalendarID
        {
            get { return isRealCalendarID; }
            set { isRealCalendarID = value; }
        }
        #endregion

        /// <summary>
        /// Stores the event fields and converts them to and from wire nodes. This covers the
        /// recurrence rule text, millisecond times and the all-day end-time adjustments.
        /// </summary>
        public class CalRecord : BaseCalendarEventRecord
        {
            /// <summary>
            /// 24 × 60 × 60 × 1000 = 86,400,000, one day in milliseconds. ToNode uses it directly
            /// in millisecond arithmetic. FromNode divides it by 1000 to get seconds.
            /// </summary>
            const long oneDaySeconds = 24 * 60 * 60 * 1000L;
            /// <summary>
            /// The Unix epoch in UTC, the base that CaculateUTCInterval counts milliseconds from.
            /// </summary>
            System.DateTime UTCStandard = new DateTime(1970, 01, 01, 0, 0,
                0, System.DateTimeKind.Utc);
            public CalRecord()
            {
                
            }

            /// <summary>
            /// Reads a node into the record. Any exception is logged and swallowed, so fields
            /// assigned before the failure keep their new values and later ones keep their old
            /// values.
            /// </summary>
            public void FromNode(CalendarEventNode node)
            {
                try
                {
                    // ParseRRule must run first because it rewrites node.repeat, interval,
                    // repeatcount, repeatByDay and repeatuntiltime, which the assignments below
                    // read. Without an rrule, those node values are used as sent.
                    if (!string.IsNullOrEmpty(node.rrule))
                    {
                        this.ParseRRule(node.rrule, node);
                    }                    
                    Id              = node.id;
                    Title           = node.name;
                    Place           = node.place;
                    Description     = node.desc;
                    CalendarId      = node.calendarid;
                    CalendarName    = node.calendarname;
                    Repeat          = (CalendarEventRepeatType)node.repeat;
                    Transparency    = (CalendarEventTransparency)node.transparency;
                    Interval        = node.interval;
                    // An empty originalid becomes 0. A non-numeric one throws, and the catch below
                    // ends the read at this point.
                    OriginID        = string.IsNullOrEmpty(node.originalid) ? 0 : int.Parse(node.originalid);
                    RepeatCount     = node.repeatcount;
                    AccountName     = node.accountname;
                    AccountType     = node.accounttype;
                    SyncId          = node.syncid;
                    AllDay = (node.allday == 0) ? false : true;
                    HasAlarm = node.hasalarm == 0 ? false : true;
                    Visibility      = (CalendarEventVisibility)node.visibility;
                    Status          = (CalendarEventStatus)node.status;
                    RepeatByDay     = node.repeatByDay;
                    TimeZone = node.timezone;
                    // A missing time zone defaults to "UTC", the same value ToNode sends for zones
                    // without a slash.
                    if (string.IsNullOrEmpty(this.TimeZone))
                    {
                        this.TimeZone = "UTC";
                    }

                    // The raw duration string is also kept in Sduration, and ToNode sends it back
                    // in preference to reformatting Duration.
                    Duration        = AndroidUtils.DurationFromString(node.duration);
                    Sduration       = node.duration;
                    StartTime = AndroidUtils.UTCToDateTime(node.starttime);
                    RepeatUtilTime  = node.repeatuntiltime;

                    // The start is normalised to UTC before the all-day truncation and the end
                    // calculations, so both work on UTC dates.
                    this.StartTime = this.StartTime.ToUniversalTime();


                    if (!string.IsNullOrEmpty(node.originalinstancetime))
                    {
                        // The original instance time is read as epoch milliseconds and normalised
                        // to UTC the same way as the start.
                        OriginDate = AndroidUtils.UTCToDateTime(long.Parse(node.originalinstancetime));
                        OriginDate = OriginDate.ToUniversalTime();
                    }

                    // All-day events drop the time of day from the UTC start and keep only its
                    // date.
                    if (this.AllDay == true)
                    {
                        this.StartTime = this.StartTime.Date;
                    }
                    //处理结束日期,AllDay的时候需要修正

                    if (node.endtime == 0)
                    {
                        // With no end time, the end is derived from Duration. For an all-day event
                        // with a one-day Duration, the start date plus zero days plus 86,399
                        // seconds (86,400,000 / 1000 − 1) gives 23:59:59 on the same date.
                        if (AllDay == true)
                        {
                            DateTime endTime = this.StartTime.Date + this.Duration.Subtract(TimeSpan.FromDays(1));
                            if (endTime != System.DateTime.MinValue)
                            {
                                this.EndTime = endTime.AddSeconds((double)(CalendarEvent.CalRecord.oneDaySeconds / 1000L - 1L));
                            }
                        }
                        else
                        {
                            // Timed events end at start plus Duration. For example, 09:00 plus 45
                            // minutes gives 09:45.
                            this.EndTime = this.StartTime + this.Duration;
                        }
                    }
                    else
                    {
                        // An explicit end is read as epoch milliseconds and normalised to UTC like
                        // the start.
                        this.EndTime     = AndroidUtils.UTCToDateTime(node.endtime);
                        
                        this.EndTime = this.EndTime.ToUniversalTime();
                        
                        if (AllDay)
                        {
                            if (this.EndTime != System.DateTime.MinValue)
                            {
                                // For all-day events the end moves back one second, so an end at
                                // the next midnight becomes 23:59:59 of the last day. This matches
                                // the result of the no-end case above.
                                this.EndTime = EndTime.AddSeconds(-1);
                            }                            
                        }
                    }
                }
                catch (Exception err)
                {
                    Loger.WriteLine("CalRecord.FromNode:" + err.Message, LogLevel.Error);
                }
            }

            /// <summary>
            /// Returns milliseconds since the epoch after ToUniversalTime, which treats a Local or
            /// Unspecified value as local time. DateTime.MinValue maps to 0. For example, 00:00 UTC
            /// on the day after the epoch gives 86,400,000.
            /// </summary>
            private long CaculateUTCInterval(DateTime dt)
            {
                if (dt != System.DateTime.MinValue)
                {
                    long interval = (long)dt.ToUniversalTime().Subtract(UTCStandard).TotalMilliseconds;
                    return interval;
                }
                return 0;
            }

            /// <summary>
            /// Builds a node for the given state. The id is always set, but the other fields only
            /// for Add and Change. If anything throws, the partly filled node is returned instead
            /// of an exception.
            /// </summary>
            public CalendarEventNode ToNode(DataItemState state)
            {
                CalendarEventNode node = new CalendarEventNode();
                node.id = Id;
                try
                {
                    switch (state)
                    {
                        case DataItemState.Add:
                        case DataItemState.Change:
                            node.name = Title;
                            node.place = Place;
                            // When Notes is present it goes before Description, separated by a
                            // newline, because the node has only the single desc field.
                            node.desc = string.IsNullOrEmpty(Notes) ? Description : Notes + Environment.NewLine + Description;
                            node.calendarid = CalendarId;
                            node.calendarname = CalendarName;
                            node.repeat = (EventRepeatType)Repeat;
                            node.repeatuntiltime = RepeatUtilTime;
                            node.accountname = AccountName;
                            node.accounttype = AccountType;
                            node.allday = AllDay ? 1 : 0;
                            // hasalarm is derived from whether Reminders holds any item. It does
                            // not come from the HasAlarm property.
                            node.hasalarm = Reminders != null && Reminders.Count > 0 ? 1 : 0;
                            node.visibility = (int)Visibility;
                            node.status = (EventStatus)Status;
                            // The raw duration string read by FromNode is sent back unchanged when
                            // present. Otherwise Duration is formatted.
                            if (Sduration != null)
                            {
                                node.duration = Sduration;
                            }
                            else
                            {
                                node.duration = AndroidUtils.DurationToString(Duration);
                            }
                            node.transparency = (int)Transparency;
                            node.interval = Interval;
                            // The rule is built from the node values just set. The once repeat
                            // type yields null, so no rrule is sent.
                            node.rrule = GetRRule(node.repeatuntiltime, node.interval, StartTime, node.repeat, this.RepeatByDay);
                            // An OriginID of 0 or below is sent as null, which FromNode reads back
                            // as 0.
                            node.originalid = OriginID <= 0 ? null : OriginID.ToString();

                            node.starttime = this.CaculateUTCInterval(this.StartTime);
                            // For all-day events the start is midnight of StartTime's date, and
                            // the end is a whole number of days later. Start and end on the same
                            // date gives start + 86,400,000, and ending two dates later gives
                            // start + 3 × 86,400,000. FromNode's 23:59:59 end stays on its date,
                            // so a one-day event keeps one day.
                            if (this.AllDay == true)
                            {
                                node.starttime = CaculateUTCInterval(StartTime.Date);
                                node.endtime = node.starttime + CalendarEvent.CalRecord.oneDaySeconds * ((EndTime.Date - StartTime.Date).Days + 1);
                            }
                            else
                            {
                                node.endtime = CaculateUTCInterval(EndTime);
                            }
                            // Only zone ids with a slash after the first character, such as
                            // "Europe/Paris", are sent as they are. Anything else, including an
                            // empty zone, is sent as UTC. The original instance time, when not UTC, is
                            // treated as local time.
                            if (string.IsNullOrEmpty(this.TimeZone) || this.TimeZone.IndexOf("/") <= 0)
                            {
                                node.timezone = "UTC";
                                node.originalinstancetime = OriginID <= 0 ? null : AndroidUtils.DateTimeToUTC(this.OriginDate).ToString();
                            }
                            else
                            {
                                node.timezone = this.TimeZone;
                                node.originalinstancetime = OriginID <= 0 ? null : AndroidUtils.DateTimeToUTC(this.OriginDate.Kind == DateTimeKind.Utc ? this.OriginDate : new DateTime(this.OriginDate.Ticks, DateTimeKind.Local)).ToString();
                            }
                            break;
                    }
                    return node;
                }
                catch
                {
                    return node;
                }
            }

            /// <summary>
            /// Builds the iCalendar recurrence rule text for the repeat type. UNTIL is added only
            /// when repertTime's date is not MinValue. INTERVAL and COUNT are added only when above
            /// 1. WKST=SU is present in every repeating rule.
            /// </summary>
            private string GetRRule(DateTime repertTime, int interval, DateTime start, EventRepeatType repeat, string repeatByDay)
            {
                string until = repertTime.Date == System.DateTime.MinValue ? string.Empty : string.Format("UNTIL={0};", repertTime.ToString("yyyyMMddTHHmmssZ"));
                string wk = string.Empty;
                // With no stored BYDAY, the two-letter code of the start date's weekday is used.
                if (string.IsNullOrEmpty(repeatByDay))
                {
                    switch (start.DayOfWeek)
                    {
                        case DayOfWeek.Monday:
                            wk = "MO";
                            break;
                        case DayOfWeek.Tuesday:
                            wk = "TU";
                            break;
                        case DayOfWeek.Wednesday:
                            wk = "WE";
                            break;
                        case DayOfWeek.Thursday:
                            wk = "TH";
                            break;
                        case DayOfWeek.Friday:
                            wk = "FR";
                            break;
                        case DayOfWeek.Saturday:
                            wk = "SA";
                            break;
                        case DayOfWeek.Sunday:
                            wk = "SU";
                            break;
                    }
                }
                else
                {
                    wk = repeatByDay;
                }
                string wk_st = "WKST=SU";


                string interval_value = interval <= 1 ? string.Empty : string.Format("INTERVAL={0};", interval);

                string count = RepeatCount <= 1 ? string.Empty : string.Format("COUNT={0};", RepeatCount);

                switch (repeat)
                {
                    case EventRepeatType.once:
                        return null;
                    case EventRepeatType.everyDay:
                        // Daily rules put INTERVAL before UNTIL. Every other type puts UNTIL
                        // first.
                        return "FREQ=DAILY;" + count + interval_value + until + wk_st;
                    // Working-day repeats go out as a weekly rule on Monday to Friday. That exact
                    // BYDAY text is what ParseRRule maps back to everyWorkingDay.
                    case EventRepeatType.everyWorkingDay:
                        //根据本地产生
                        return "FREQ=WEEKLY;" + count + until + interval_value + wk_st + ";BYDAY=MO,TU,WE,TH,FR";
                    // Example: a weekly repeat with interval 2, RepeatCount 5, a Monday start and
                    // no end date gives "FREQ=WEEKLY;COUNT=5;INTERVAL=2;WKST=SU;BYDAY=MO".
                    case EventRepeatType.everyWeek:
                        return "FREQ=WEEKLY;" + count + until + interval_value + wk_st + ";BYDAY=" + wk;
                    // Produces the same text as everyWeek. Any gap between weeks comes only from
                    // the interval value.
                    case EventRepeatType.every2Week:
                        return "FREQ=WEEKLY;" + count + until + interval_value + wk_st + ";BYDAY=" + wk;
                    case EventRepeatType.everyMonthWeek:
                        // The week of the month is the start day divided by 7, rounded up. Day 15
                        // gives 3 and day 14 gives 2, so Monday the 15th yields BYDAY=3MO. A
                        // stored repeatByDay gets the number prefixed to it as it stands.
                        int week = (start.Day / 7) + (start.Day % 7 > 0 ? 1 : 0);
                        return "FREQ=MONTHLY;" + count + until + interval_value + wk_st + ";BYDAY=" + week.ToString() + wk;
                    case EventRepeatType.everyMonth:
                        // Monthly repeats are pinned to the start's day of the month, for example
                        // BYMONTHDAY=31 for a start on the 31st.
                        return string.Format("FREQ=MONTHLY;" + count + until + interval_value + wk_st + ";BYMONTHDAY={0}", start.Day);
                    case EventRepeatType.everyYear:
                        // Yearly repeats pin both the start's day and its month.
                        return "FREQ=YEARLY;" + count + until + interval_value + wk_st + string.Format(";BYMONTHDAY={0};BYMONTH={1}", start.Day, start.Month);
                }
                return null;
            }

            /// <summary>
            /// Decodes an rrule into the node's repeat, interval, repeatcount, repeatByDay and
            /// repeatuntiltime. It starts from once, so a missing or unrecognised FREQ leaves the
            /// event non-repeating. Each semicolon part is read on its own, and a part that fails
            /// to parse is logged and skipped.
            /// </summary>
            private void ParseRRule(string value, CalendarEventNode node)
            {
                try
                {
                    node.repeat = EventRepeatType.once;
                    if (string.IsNullOrEmpty(value)) return;
                    string[] pairs = value.Split(';');
                    string kFREQ = "FREQ=";
                    string kUNTIL = "UNTIL=";
                    string kINTERVAL = "INTERVAL=";
                    string kBYDAY = "BYDAY=";
                    string kCOUNT = "COUNT=";

                    string freq = null;
                    string interval = null;
                    string day = null;
                    foreach (string pair in pairs)
                    {
                        try
                        {
                            if (pair.StartsWith(kFREQ))
                            {
                                freq = pair.Substring(kFREQ.Length);
                            }
                            else if (pair.StartsWith(kUNTIL))
                            {
                                string un = pair.Substring(kUNTIL.Length);
                                // An UNTIL with a time part has its T and Z removed and is parsed
                                // as 14 digits. A date-only value is parsed as 8 digits. In both
                                // cases the result is marked UTC without shifting its clock value.
                                if (un.Contains("T") || un.Contains("Z"))
                                {
                                    un = un.Replace("T", string.Empty).Replace("Z", string.Empty);
                                    node.repeatuntiltime = DateTime.ParseExact(un, "yyyyMMddHHmmss", null);
                                }
                                else
                                {
                                    node.repeatuntiltime = DateTime.ParseExact(un, "yyyyMMdd", null);
                                }
                                node.repeatuntiltime = DateTime.SpecifyKind(node.repeatuntiltime, System.DateTimeKind.Utc);
                            }
                            else if (pair.StartsWith(kINTERVAL))
                            {
                                interval = pair.Substring(kINTERVAL.Length);
                            }
                            else if (pair.StartsWith(kBYDAY))
                            {
                                day = pair.Substring(kBYDAY.Length);
                            }
                            else if (pair.StartsWith(kCOUNT))
                            {
                                int count = 0;
                                // A non-numeric COUNT leaves repeatcount as the node had it.
                                if (int.TryParse(pair.Substring(kCOUNT.Length), out count))
                                {
                                    node.repeatcount = count;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Loger.WriteLine("ParseRRule:" + ex.Message, LogLevel.Error);
                        }
                    }
                    string kDAILY = "DAILY";
                    string kWEEKLY = "WEEKLY";
                    string kMONTHLY = "MONTHLY";
                    string kYEARLY = "YEARLY";

                    string kEveryWorkingDay = "MO,TU,WE,TH,FR";

                    if (kDAILY.Equals(freq))
                    {
                        node.repeat = EventRepeatType.everyDay;
                    }
                    else if (kWEEKLY.Equals(freq))
                    {
                        // For weekly rules, BYDAY of exactly "MO,TU,WE,TH,FR" means working days.
                        // Otherwise, the presence of any INTERVAL part, whatever its value,
                        // selects every2Week.
                        if (kEveryWorkingDay.Equals(day))
                        {
                            node.repeat = EventRepeatType.everyWorkingDay;
                        }
                        else
                        {
                            node.repeat = interval == null ? EventRepeatType.everyWeek : EventRepeatType.every2Week;
                        }
                    }
                    else if (kMONTHLY.Equals(freq))
                    {
                        // Monthly rules with a BYDAY part, such as "3MO", repeat by week of the
                        // month. Without one they repeat by date.
                        node.repeat = day == null ? EventRepeatType.everyMonth : EventRepeatType.everyMonthWeek;
                    }
                    else if (kYEARLY.Equals(freq))
                    {
                        node.repeat = EventRepeatType.everyYear;
                    }
                    // TryParse writes 0 when INTERVAL is absent or not a number, so node.interval
                    // becomes 0 instead of keeping its earlier value.
                    Int32.TryParse(interval, out node.interval);
                    // The BYDAY text is stored raw, and GetRRule later reuses it in place of the
                    // start's weekday.
                    node.repeatByDay = day;
                }
                catch (Exception err)
                {
                    Loger.WriteLine("ParseRRule", err);
                }
            }
        }
    }

    /// <summary>
    /// A change-tracked reminder that fires a number of minutes before the event start, identified
    /// by an int id.
    /// </summary>
    internal class CalendarReminderItem : DataItem<CalendarReminderItem.ReminderRecord>, ICalendarReminderItem
    {
        public CalendarReminderItem(long minutes)
        {
            // New reminders get a random non-negative id from a Random seeded with a new Guid's
            // hash, in the same way as new events.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();

            this.Record.minutes = minutes;
        }

        public CalendarReminderItem(CalendarReminderNode node)
        {
            Record.FromNode(node);
        }

        /// <summary>
        /// Add marks the node as Add and falls through to also write minutes. Change writes minutes
        /// without setting a state. Remove carries only the id and the Remove state.
        /// </summary>
        public CalendarReminderNode ToNode()
        {
            CalendarReminderNode node = new CalendarReminderNode();

            node.id = this.Id;

            switch (ItemState)
            {
                case DataItemState.Add:
                    node.state = DataUpdateState.Add;
                    goto case DataItemState.Change;
                case DataItemState.Change:
                    node.minutes = this.Minutes;
                    break;

                case DataItemState.Remove:
                    node.state = DataUpdateState.Remove;
                    break;
            }

            return node;
        }

        #region Members

        public int Id
        {
            get { return this.Record.id; }
        }

        public long Minutes
        {
            get { return this.Record.minutes; }
            set { this.Record.minutes = value; }
        }

        #endregion

        /// <summary>
        /// Plain storage for a reminder's id and minutes. FromNode copies both from a device node.
        /// </summary>
        public class ReminderRecord : DataRecord
        {
            public int id;

            public long minutes;

            public ReminderRecord()
            {

            }

            public void FromNode(CalendarReminderNode node)
            {
                id = node.id;
                minutes = node.minutes;
            }
        }
    }

    /// <summary>
    /// Holds an event's reminders with change tracking. ToNode produces the nodes for a given
    /// state, and Find looks items up by id.
    /// </summary>
    internal class CalendarReminderList : DataItemList<CalendarReminderItem, ICalendarReminderItem>, ICalendarReminderList
    {
        public CalendarReminderList(CalendarReminderNode[] nodes)
        {
            // Each device reminder is accepted right after ListAdd, so loaded reminders start in
            // their accepted state. Items created through Add(minutes) skip this step.
            if (nodes != null)
            {
                foreach (CalendarReminderNode node in nodes)
                {
                    CalendarReminderItem item = new CalendarReminderItem(node);
                    base.ListAdd(item);
                    item.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Serialises only the items that GetSubChanges returns for the state. An empty result
        /// gives an empty array, never null.
        /// </summary>
        public CalendarReminderNode[] ToNode(DataItemState state)
        {
            List<CalendarReminderNode> nodeList = new List<CalendarReminderNode>();
            foreach (CalendarReminderItem item in GetSubChanges(state))
            {
                nodeList.Add(item.ToNode());
            }
            return nodeList.ToArray();
        }

        /// <summary>
        /// 添加一个提醒方式
        /// </summary>
        public ICalendarReminderItem Add(long minutes)
        {
            // Creates the reminder with a random id and adds it through Add, without accepting it.
            CalendarReminderItem item = new CalendarReminderItem(minutes);
            this.Add(item);
            return item;
        }

        ICalendarReminderItem ICalendarReminderList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Linear search by id. It returns null when no item matches.
        /// </summary>
        public CalendarReminderItem Find(int id)
        {
            foreach (CalendarReminderItem item in this as IEnumerable<ICalendarReminderItem>)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        void ICalendarReminderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendarReminderItem ICalendarReminderList.this[int index]
        {
            get { return base[index]; }
        }
    }

    /// <summary>
    /// A change-tracked attendee with a name, an email and an int id.
    /// </summary>
    internal class CalendarAttendeeItem : DataItem<CalendarAttendeeItem.AttendeeRecord>, ICalendarAttendeeItem
    {
        public CalendarAttendeeItem(string name, string email)
        {
            // New attendees get a random id. OnAddItem later replaces it with the device's id,
            // matched through the reply's old id.
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            Record.name = name;
            Record.email = email;
        }
        public CalendarAttendeeItem(CalendarAttendeeNode node)
        {
            Record.FromNode(node);
        }
        /// <summary>
        /// Follows the same state pattern as reminders. Add also falls through to write name and
        /// email, and Remove carries only the id and state.
        /// </summary>
        public CalendarAttendeeNode ToNode()
        {
            CalendarAttendeeNode node = new CalendarAttendeeNode();
            node.id = this.Id;
            switch (ItemState)
            {
                case DataItemState.Add:
                    node.state = DataUpdateState.Add;
                    goto case DataItemState.Change;

                case DataItemState.Change:
                    node.name = this.Name;
                    node.email = this.Email;                    
                    break;

                case DataItemState.Remove:
                    node.state = DataUpdateState.Remove;
                    break;
            }
            return node;
        }
        #region Members

        public int Id
        {
            get { return Record.id; }
        }

        public string Name
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        public string Email
        {
            get { return Record.email; }
            set { Record.email = value; }
        }

        #endregion

        /// <summary>
        /// Plain storage for an attendee's id, name and email. FromNode copies all three from a
        /// device node.
        /// </summary>
        public class AttendeeRecord : DataRecord
        {
            public int id;

            public string name;

            public string email;

            public AttendeeRecord()
            {
            }

            public void FromNode(CalendarAttendeeNode node)
            {
                id = node.id;
                name = node.name;
                email = node.email;
            }
        }
    }

    /// <summary>
    /// Holds an event's attendees with change tracking. It mirrors the reminder list, and OnAddItem
    /// calls its Find to remap ids.
    /// </summary>
    internal class CalendarAtteneesList : DataItemList<CalendarAttendeeItem, ICalendarAttendeeItem>, ICalendarAttendeeList
    {
        public CalendarAtteneesList(CalendarAttendeeNode[] nodes)
        {
            // Attendees loaded from the device are accepted at once after ListAdd, the same as
            // loaded reminders.
            if (nodes != null)
            {
                foreach (CalendarAttendeeNode node in nodes)
                {
                    CalendarAttendeeItem item = new CalendarAttendeeItem(node);
                    base.ListAdd(item);
                    item.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Serialises only the attendees that GetSubChanges returns for the state. It returns an
        /// empty array when there are none.
        /// </summary>
        public CalendarAttendeeNode[] ToNode(DataItemState state)
        {
            List<CalendarAttendeeNode> nodeList = new List<CalendarAttendeeNode>();
            foreach (CalendarAttendeeItem item in GetSubChanges(state))
            {
                nodeList.Add(item.ToNode());
            }
            return nodeList.ToArray();
        }

        public ICalendarAttendeeItem Add(string name, string email)
        {
            // Creates the attendee with a random id and adds it through Add, without accepting it.
            CalendarAttendeeItem item = new CalendarAttendeeItem(name, email);
            this.Add(item);
            return item;
        }

        ICalendarAttendeeItem ICalendarAttendeeList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Linear search by id that returns null when nothing matches. OnAddItem uses it to find
        /// locally created attendees by their old id.
        /// </summary>
        public CalendarAttendeeItem Find(int id)
        {
            foreach (CalendarAttendeeItem item in this as IEnumerable<ICalendarAttendeeItem>)
            {
                if (item.Id == id)
                {

                    return item;
                }
            }
            return null;
        }

        void ICalendarAttendeeList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        ICalendarAttendeeItem ICalendarAttendeeList.this[int index]
        {
            get { return base[index]; }
        }
    }
}
