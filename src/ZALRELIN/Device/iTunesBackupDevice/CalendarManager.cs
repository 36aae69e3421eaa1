/*
 * Loads the backup's calendars and events on a background task and exposes them as two lists that
 * share this manager. Load starts an AsyncTask running OnLoadWorker. The worker clears both lists
 * and runs the calendar database parse with this manager, but only when the device isn't in music
 * mode and the calendar database file exists. It then accepts changes on both lists and sets the
 * shared sync state. Each list's own Load calls back into this Load, so either entry point reloads
 * both lists.
 */
using System;
using Syromex.IOSDatabase.Calendars;
using CalendarReminderList = ZALRELIN.Device.iCloudBackup.CalendarReminderList;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The calendars and events of the backup's calendar database. Read-only: saving and clearing
    /// do nothing.
    /// </summary>
    class CalendarManager : ICalendarManager, IMobileSync
    {
        /// <summary>
        /// Both lists are built with this manager as owner, so their loads and sync states route
        /// back here.
        /// </summary>
        public CalendarManager(iTunesBackupDevice device)
        {
            this.Device = device;
            this.Calendars = new CalendarList(this);
            this.Events = new CalendarEventList(this);
        }

        public CalendarEventList Events { get; private set; }
        public CalendarList Calendars { get; private set; }

        ICalendarList ICalendarManager.Calendars { get { return this.Calendars; } }
        ICalendarEventList ICalendarManager.Events { get { return this.Events; } }

        public iTunesBackupDevice Device { get; private set; }
        /// <summary>
        /// Set only by the load worker: Loading while it runs, then Loaded or Error. Both lists
        /// read their state from here.
        /// </summary>
        public SyncState SyncState { get; private set; }

        /// <summary>
        /// The sum of both lists' versions, so a rise in either list's version raises the
        /// manager's.
        /// </summary>
        public int SyncVersion { get { return this.Events.SyncVersion + this.Calendars.SyncVersion; } }

        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Read; } }

        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.None; } }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // The worker runs as the task's work callback, and completed is its completion
            // handler. The task is returned right after Start so that callers can track it.
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(OnLoadWorker), null, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Music mode, and a backup without a calendar database, load no calendars.
        /// </summary>
        bool OnLoadWorker(AsyncTask task, object userState)
        {
            // Both lists are emptied before parsing, so a reload replaces the old items instead of
            // adding to them.
            this.SyncState = SyncState.Loading;
            this.Calendars.ListClear();
            this.Events.ListClear();
            // Starts as true, so a skipped parse (music mode or no database file) still ends as
            // Loaded with empty lists.
            bool success = true;
            if (!Device.IsMusicMode && System.IO.File.Exists(Device.BackupDiretoryInfo.CalendarDBFullPath))
            {
                // The parse task receives this manager, the device version and the database path.
                // Its result decides whether the load succeeds.
                CalendarDBParseTask<Calendar, CalendarEvent, CalendarReminderList> dbTask = new CalendarDBParseTask<Calendar, CalendarEvent, CalendarReminderList>(this, Device.Version, Device.BackupDiretoryInfo.CalendarDBFullPath);
                success = task.ExecuteTask(dbTask);
            }
            // Changes are accepted on both lists even after a failed parse, so whatever was added
            // counts as the loaded state.
            this.Calendars.AcceptChanges();
            this.Events.AcceptChanges();
            this.SyncState = success ? SyncState.Loaded : SyncState.Error;
            return success;
        }

        /// <summary>
        /// Clearing and saving return no task, since the backup is read-only.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }
    }
}
