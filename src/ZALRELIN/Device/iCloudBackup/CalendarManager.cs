/*
 * Owns one backup device's calendar and event lists and fills them by parsing the backup's
 * calendar database inside an AsyncTask. Load gets a task from GetLoadTask and starts it. The
 * worker clears both lists, runs a CalendarDBParseTask with the device version and database path,
 * accepts changes on both lists, and sets SyncState from the result. The manager is handed to both
 * lists and to the parse task, so they can reach the device through it.
 */
using System;


using Syromex.IOSDatabase.Calendars;

namespace ZALRELIN.Device.iCloudBackup {
    class CalendarManager: ICalendarManager, IMobileSync {
        public CalendarManager(iCloudBackupDevice device) {
            this.Device = device;
            this.Calendars = new CalendarList(this);
            this.Events = new CalendarEventList(this);
        }

        public CalendarEventList Events { get; private set; }
        public CalendarList Calendars { get; private set; }

        ICalendarList ICalendarManager.Calendars { get { return this.Calendars; } }
        ICalendarEventList ICalendarManager.Events { get { return this.Events; } }

        public iCloudBackupDevice Device { get; private set; }
        public SyncState SyncState { get; private set; }

        #region ICalendarManager Members

        /// <summary>
        /// A change in either list changes this value. For example, events at 3 and calendars at 2
        /// give 5.
        /// </summary>
        public int SyncVersion { get { return this.Events.SyncVersion + this.Calendars.SyncVersion; } }

        #endregion

        #region IMobileSync Members

        /// <summary>
        /// Flags combine, so callers may test for Load and Save separately.
        /// </summary>
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load | MobileSyncSupports.Save; } }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Load always forces a reload and starts the task before returning it.
            AsyncTask task = this.GetLoadTask(true, completed, userState);
            task.Start();
            return task;
        }

        public AsyncTask GetLoadTask(bool forceReload, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = null;
            // The worker casts its userState back to bool, so the value placed in this slot must
            // stay a bool.
            task = new AsyncTask(new AsyncTaskWorkCallback(OnLoadWorker),
                                 forceReload,
                                 completed,
                                 userState);
            return task;
        }

        bool OnLoadWorker(AsyncTask task, object userState)
        {
            // Marks the manager as synchronizing before any list is touched.
            this.SyncState = SyncState.Synchronizing;
            bool forceReload = (bool)userState;
            bool success = false;

            // Empties both lists first, so items from an earlier load do not remain beside the
            // newly parsed ones.
            this.Calendars.ListClear();
            this.Events.ListClear();
           
            CalendarDBParseTask<Calendar, CalendarEvent, CalendarReminderList> dbTask = new CalendarDBParseTask<Calendar, CalendarEvent, CalendarReminderList>(this, Device.Version, Device.BackupDiretoryInfo.CalendarDBFullPath);
            // The parse task's result alone decides success.
            success = task.ExecuteTask(dbTask);

            // Changes are accepted even when parsing failed, so whatever was added before a
            // failure becomes the accepted state.
            this.Calendars.AcceptChanges();
            this.Events.AcceptChanges();

            // Success leads to Synchronized, and failure leaves Unsynchronized.
            if (success)
            {
                this.SyncState = SyncState.Synchronized;
            }
            else
            {
                this.SyncState = SyncState.Unsynchronized;
            }

            return success;
        }
        #endregion

        #region IMobileSync Members

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        void Clear(object sender, SyncCompletedEventArgs e) {
            if (e.Result == SyncResult.Success) {
                this.Calendars.ListClear();
                this.Events.ListClear();
                this.SyncState = SyncState.Synchronized;
            }
            else {
                this.SyncState = SyncState.Unsynchronized;
            }
        }

        #endregion

        #region IMobileSync Members

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Merge; }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        void SaveCompleted(object sender, SyncCompletedEventArgs e) {
            if (e.Result == SyncResult.Success) {
                this.Calendars.AcceptChanges();
                this.Events.AcceptChanges();
            }
        }

        #endregion
    }
}
