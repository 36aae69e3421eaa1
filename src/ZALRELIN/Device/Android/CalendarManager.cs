/*
 * Ties one device's calendar list and event list together and drives their load, clear and save.
 * Load and ClearAll each send an event query and a calendar query in one MultiIQQueryTask;
 * per-query handlers update each list, and a batch handler updates the manager's own SyncState.
 * PrepareSave does nothing, loads, or clears everything depending on its purpose. Save sends
 * changed calendars first and saves an event that points at a changed calendar only after that
 * calendar succeeds, rewriting the event's CalendarId so it carries the calendar's current id.
 */
using System;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Represents calendar manager of the device.
    /// </summary>
    
    internal class CalendarManager : ICalendarManager, IMobilePrepareSaveSync
    {
        public CalendarManager(AndroidDevice device)
        {
            this.device = device;
            this.calendarList = new CalendarList(this);
            this.eventList = new CalendarEventList(this);
        }

        internal void Reset()
        {
            // NotLoaded makes the next LoadAll preparation load again; the lists drop their items
            // and go to Unknown.
            this.syncState = SyncState.NotLoaded;
            this.calendarList.Reset();
            this.eventList.Reset();
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            this.syncState = SyncState.Running;

            // OnLoad sets the manager's state once the whole batch ends.
            MultiIQQueryTask tasks = new MultiIQQueryTask(this.device.Session, this.OnLoad, completed, userState);

            // Each query's reply goes to its list's OnLoad, which rebuilds that list.
            tasks.Add(
                new IQPacket(IQPacketType.get, new IQQuery("event")),
                this.eventList.OnLoad, userState, 3);

            tasks.Add(
                new IQPacket(IQPacketType.get, new IQQuery("calendar")),
                this.calendarList.OnLoad, userState, 9);

            tasks.Start();
            return tasks;
        }

        private void OnLoad(object sender, SyncCompletedEventArgs args)
        {
            if (args.Result == SyncResult.Successful)
            {
                this.syncState = SyncState.Successful;
            }
            else
            {
                this.syncState = SyncState.Failed;
            }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            // OnClearAll is chained after the caller's handler, so the manager's state is updated
            // on the same completion; with a null handler it is the only one.
            completed += this.OnClearAll;

            MultiIQQueryTask tasks = new MultiIQQueryTask(this.device.Session, completed, userState);

            // The query carries only the type name and the remove action; on a response
            // OnEventClearAll empties the local event list.
            tasks.Add(
                new IQPacket(
                IQPacketType.set,
                new MediaIQQuery("event", MediaAction.remove)),
                this.OnEventClearAll, userState);

            tasks.Add(
                new IQPacket(
                IQPacketType.set,
                new MediaIQQuery("calendar", MediaAction.remove)),
                this.OnCalendarClearAll, userState);

            tasks.Start();
            return tasks;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.SaveChanges:
                    // There is nothing to prepare when saving changes, so the dummy task reports
                    // success.
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.LoadAll:
                    // A full load is skipped when the last load or clear already succeeded and no
                    // Reset came after it.
                    if (this.SyncState == SyncState.Successful)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    return this.Load(completed, userState);
                case PurposeOfPrepareSave.SaveAll:
                    // Saving everything starts by removing all calendars and events on the device.
                    return this.ClearAll(completed, userState);
                default:
                    // Any other purpose value throws.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        private void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successful)
            {
                this.syncState = SyncState.Successful;
            }
            else
            {
                this.syncState = SyncState.Failed;
            }
        }

        private void OnEventClearAll(object sender, IQResponseEventArgs e)
        {
            // Only a response clears the local list; any other reply marks the list Failed and
            // keeps its items.
            if (e.State == IQResponseType.response)
            {
                this.eventList.ListClear();
                this.eventList.SyncState = SyncState.Successful;
            }
            else
            {
                this.eventList.SyncState = SyncState.Failed;
            }
        }

        private void OnCalendarClearAll(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                this.calendarList.ListClear();
                this.calendarList.SyncState = SyncState.Successful;
            }
            else
            {
                this.calendarList.SyncState = SyncState.Failed;
            }
        }

        #region Properties

        public Session Session
        {
            get { return this.device.Session; }
        }
        private AndroidDevice device;

        public ICalendarEventList Events
        {
            get { return this.eventList; }
        }

        public ICalendarList Calendars
        {
            get { return this.calendarList; }
        }

        public CalendarEventList CalendarEventList
        {
            get
            {
                return eventList;
            }
        }

        public CalendarList CalendarList
        {
            get
            {
                return calendarList;
            }
        }

        private CalendarEventList eventList;
        private CalendarList calendarList;

        public SyncState SyncState
        {
            get { return this.syncState; }
        }
        private SyncState syncState;


        #endregion

        public int SyncVersion
        {
            // Sum of both lists' versions, so a change in either changes the manager's version.
            get { return this.eventList.SyncVersion + this.calendarList.SyncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.ReadWrite; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            // The manager itself reports only incremental sync, while each list also reports Full.
            get { return MobileSyncMethods.Incremental; }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            #region Calendar
            
            // Events under a changed calendar are saved after it; the other changed events are
            // saved on their own below.
            CalendarEvent[] events = this.CalendarEventList.GetChanges();

            MultiIQQueryTask tasks = new MultiIQQueryTask(device.Session, completed, userState);

            Calendar[] calendars = this.CalendarList.GetChanges();
            foreach (Calendar calendar in calendars)
            {

                // The id before saving; for a new calendar this is its random local id, which its
                // events still hold.
                int oldId = calendar.Id;
                // Bind for calendar
                IQQueryTask task = calendar.GetSaveTask(delegate(object sender, SyncItemCompletedEventArgs e) 
                {
                    
                    if (e.Result == SyncResult.Successful)
                    {
                        //modify id of events depending on current calendar
                        foreach (CalendarEvent calEvent in events)
                        {
                            if (calEvent.CalendarId == oldId)
                            {
                                // Takes the calendar's Id as it is when this callback runs.
                                calEvent.CalendarId = calendar.Id;
                                IQQueryTask calEventTask = calEvent.GetSaveTask(null, null);
                                if (calEventTask != null)
                                {
                                    // Appended to the same batch from the calendar's callback, so
                                    // these event saves follow their calendar's save.
                                    tasks.Add(calEventTask);
                                }
                            }
                            
                        }
                    }
                }, null);

                // A deleted calendar the device never received reports success synchronously
                // inside GetSaveTask, so its events are queued before the batch starts and task is
                // null here.
                if (task != null)
                {
                    tasks.Add(task);
                }
            }
            foreach (CalendarEvent calEvent in events)
            {
                // Events whose CalendarId matches no changed calendar are saved directly. Matching
                // ones are left to the callback above, which queues them only if that calendar
                // saves successfully.
                if (Array.Find(calendars, delegate(Calendar calendar) { return calendar.Id == calEvent.CalendarId; }) == null)
                {
                    IQQueryTask calEventTask = calEvent.GetSaveTask(null, null);
                    if (calEventTask != null)
                    {
                        tasks.Add(calEventTask);
                    }
                }
            }
            #endregion

            // Calendar saves and the direct event saves start together here; event saves tied to a
            // calendar join the batch later.
            tasks.Start();

            return tasks;
        }
    }
}
