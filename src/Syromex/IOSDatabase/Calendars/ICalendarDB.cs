/*
 * Declares a disposable calendar store. It lists calendars, events and reminders, clears
 * everything, and saves a calendar list together with its events. Each change reports success as a
 * bool, and the store exposes its database path and iOS version.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace Syromex.IOSDatabase.Calendars
{
    public interface ICalendarDB : IDisposable
    {
        #region Public Methods
        IList<BaseCalendarRecord> GetCalendarList();

        IList<BaseCalendarEventRecord> GetCalendarEventList();

        IList<BaseReminderRecord> GetCalendarReminderList();

        bool ClearAll();

        bool SaveCalendar(ICalendarList calendarList, ICalendarEventList calendarEventList);
        #endregion

        #region Properties

        string DBPath { get; }
        Version IOSVersion { get; }
        #endregion
    }
}
