/*
 * Copies calendar events from the source device to the destination device, grouped by their source
 * calendar. The root task calls PrepareTransfer first so both calendar managers are loaded.
 * Transfer then clears or prepares the destination and hands off to TransferCalendars.
 * TransferCalendars groups events by calendar title and adds events and missing calendars to the
 * destination lists. It then saves them either list by list or with one manager-level commit,
 * depending on whether the destination supports transactions. The save callbacks and the progress
 * handler turn save results into progress steps, and a failed commit rolls back pending event
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZALRELIN.Device;
using MobileTrans;


namespace AssemblyLoader
{
    class TransferCalendarListItem : TransferMediaListItem
    {
        #region Progress

        /// <summary>
        /// Last progress count reported by OnProgressChanged, so each percentage update is turned
        /// into the number of new steps since the previous one.
        /// </summary>
        private int cacheProgress;
      
       

        #endregion

        public TransferCalendarListItem(int initialID,
        IMobileDevice srcDevice,
        IMobileDevice dstDevice,
        IRootTransferTask rootTask)
            : base(initialID, srcDevice, dstDevice, rootTask)
        {
            listType = MobileTrans.UI.TransferContent.TransferItem_Calendar_Event;
        }

        protected override void Init()
        {
            this.GroupName = ResourceStringTable.ReadEncodedString(10290);
            // TotalCount is the number of source events, or 0 when the source has no calendar
            // manager; the progress callbacks measure against it.
            TotalCount = sourceDevice.CalendarManager == null ? 0 : sourceDevice.CalendarManager.Events.Count;
        }
        #region Transfer

        public override bool Transfer()
        {
            StepState = StepStates.Loading;
            if (destDevice.CalendarManager != null)
            {
                // With CleanBeforeTransfer the destination is prepared for a full delete,
                // otherwise for adding; the call blocks until that task is done before any event
                // is copied.
                curTask = destDevice.CalendarManager.PrepareSave(
                    rootTask.CleanBeforeTransfer ? 
                    PurposeOfPrepareSave.DeleteAll : PurposeOfPrepareSave.Add, null, null);
                if (curTask != null) curTask.WaitDone();
                curTask = null;
            }
            StepState = StepStates.Loaded;
            // Cancellation is checked only after the prepare step, so a cancel during it still
            // leaves the prepare applied.
            if (rootTask.IsCanceled)
            {
                return false;
            }
            else
            {
                return TransferCalendars();
            }
        }

        private bool TransferCalendars()
        {
            StepState = StepStates.Start;
            bool ret = true;
            ICalendarManager DstCalendarMgr = destDevice.CalendarManager;
            if (DstCalendarMgr == null)
            {
                StepState = StepStates.Failed;
                return false;
            }
            MobileSyncMethods methods = DstCalendarMgr.SupportSyncMethods;
            // The transaction flag selects the save path: without it, calendars and events are
            // saved inside the try block; with it, a single manager Save runs in the finally
            // block.
            bool batchEnabled = (methods & MobileSyncMethods.Transaction) == MobileSyncMethods.Transaction;

            List<int> list = new List<int>();

            try
            {
                Dictionary<ICalendar, List<ICalendarEvent>> map = new Dictionary<ICalendar, List<ICalendarEvent>>();
                Dictionary<string, ICalendar> nameCalendarMap = new Dictionary<string, ICalendar>();
                foreach (ICalendar calendar in sourceDevice.CalendarManager.Calendars)
                {
                    // Calendars are keyed by title, so when two source calendars share a title
                    // only the first is kept, and events of the second are grouped under it.
                    if (!nameCalendarMap.ContainsKey(calendar.Title))
                    {
                        nameCalendarMap.Add(calendar.Title, calendar);
                        map.Add(calendar, new List<ICalendarEvent>());
                    }
                }

                foreach (ICalendarEvent calendarEvent in sourceDevice.CalendarManager.Events)
                {
                    // The loop keeps going after a cancel or disconnect, but ret is now false, so
                    // nothing is added or saved afterwards.
                    if (rootTask.IsCanceled || (!destDevice.IsOnline || !sourceDevice.IsOnline))
                    {
                        StepState = StepStates.Failed;
                        ret = false;
                    }
                    // Events whose start is more than one second after their end are skipped; for
                    // example, an end of 10:00:00 and a start of 10:00:02 is dropped, while a
                    // start of 10:00:01 is kept.
                    if (calendarEvent.StartTime>calendarEvent.EndTime.AddSeconds(1))
                    {
                        continue;
                    }
                    string name = calendarEvent.CalendarName;
                    if (string.IsNullOrEmpty(name))
                    {
                        // If an event's calendar id or title cannot be resolved, the exception
                        // ends the transfer and the catch marks it as failed.
                        name = sourceDevice.CalendarManager.Calendars.Find(calendarEvent.CalendarId).Title;
                    }
                    map[nameCalendarMap[name]].Add(calendarEvent);
                }

                if (ret)
                {
                    foreach (KeyValuePair<ICalendar, List<ICalendarEvent>> pair in map)
                    {
                        // Events keep the source calendar's id unless a destination calendar with
                        // the same title exists, in which case that calendar's id is used.
                        int calendarID = pair.Key.Id;
                        bool isExist = false;
                        foreach (ICalendar calendar in destDevice.CalendarManager.Calendars)
                        {
                            if (calendar.Title == pair.Key.Title)
                            {
                                calendarID = calendar.Id;
                                isExist = true;
                                break;
                            }
                        }
                        foreach (ICalendarEvent calendarEvent in pair.Value)
                        {
                            if (rootTask.IsCanceled || (!destDevice.IsOnline || !sourceDevice.IsOnline))
                            {
                                StepState = StepStates.Failed;
                                ret = false;
                            }
                            // Every grouped event becomes a new destination event, whose fields
                            // are copied only if the new item supports IAssignable.
                            ICalendarEvent newEvent = destDevice.CalendarManager.Events.Add();
                            IAssignable<ICalendarEvent> assignable = newEvent as IAssignable<ICalendarEvent>;
                            if (assignable != null)
                            {
                                assignable.Assign(calendarEvent);
                            }
                            newEvent.CalendarId = calendarID;
                        }
                        if (!isExist)
                        {
                            // A destination calendar is created only for source calendars that had
                            // at least one event and no title match on the destination.
                            if (pair.Value.Count > 0)
                            {
                                ICalendar newCalendar = destDevice.CalendarManager.Calendars.Add();
                                IAssignable<ICalendar> assignable = newCalendar as IAssignable<ICalendar>;
                                if (assignable != null)
                                {
                                    assignable.Assign(pair.Key);
                                }
                            }
                        }
                    }

                    if (!batchEnabled)
                    {
                        if (ret)
                        {
                            // Calendars are saved and waited on before events are saved, and the
                            // result of this first save is not checked.
                            curTask = destDevice.CalendarManager.Calendars.Save(null, null);
                            if (curTask != null)
                            {
                                curTask.WaitDone();
                                curTask = null;
                            }
                            curTask = destDevice.CalendarManager.Events.Save(OnBatchSave, OnSave, null);
                            if (curTask != null)
                            {
                                // Finish is set only when the event save reports success; if Save
                                // returns no task, ret stays true but the step state is left at
                                // Start.
                                if (curTask.WaitDone())
                                {
                                    StepState = StepStates.Finish;
                                    ret = true;
                                }
                                else
                                {
                                    ret = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                StepState = StepStates.Failed;
                ret = false;
            }
            finally
            {
                // In batch mode the commit runs in the finally block, and only while ret is
                // still true.
                if (batchEnabled)
                {
                    if (ret)
                    {
                        curTask = destDevice.CalendarManager.Save(OnCommit, null);
                        if (curTask != null)
                        {

                            // Percentage updates from the commit are routed to OnProgressChanged,
                            // which converts them into event counts.
                            curTask.ProgressChanged += OnProgressChanged;

                            if (curTask.WaitDone())
                            {
                                StepState = StepStates.Finish;
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                    }
                }
            }

            // The current detail item, if any, mirrors the overall result.
            if (this.curItem != null)
                this.curItem.Step = ret ? DetialStepStates.Finish : DetialStepStates.Failed;

            return ret;
        }

        void OnBatchSave(object sender, SyncCompletedEventArgs e)
        {
            // On a successful batch save, the remaining steps are filled in at once; for example,
            // TotalCount 50 and CurrentIndex 42 add 8 steps.
            if (e.Result == SyncResult.Succeed)
            {
                if (CurrentIndex < TotalCount)
                {
                    ShowProgressStep(TotalCount - CurrentIndex, true);
                }
            }
        }

        private void OnSave(object sender, SyncItemCompletedEventArgs e)
        {
            // Each saved event advances progress by one, with a success flag taken from the item
            // result.
            ShowProgressStep(1, e.Result == SyncResult.Succeed);
            if (e.Result == SyncResult.Succeed)
            {
                // Windows Phone 7 destinations receive TotalCount as the progress value, and all
                // others receive 0.
                if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.WindowsPhone7)
                {
                    OnSaveProgress(this, new ProgressChangedEventArgs(TotalCount, this));
                }
                else
                {
                    OnSaveProgress(this, new ProgressChangedEventArgs(0, this));
                }
            }
        }

        private void OnCommit(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Succeed)
            {
                // A successful commit completes the progress bar the same way OnBatchSave does.
                StepState = StepStates.Finish;
                if (CurrentIndex < TotalCount)
                {
                    ShowProgressStep(TotalCount - CurrentIndex, true);
                }
            }
            else
            {
                // On a failed commit, pending changes to the destination event list are discarded.
                StepState = StepStates.Failed;
                (destDevice.CalendarManager.Events as IDataItemList).RejectChanges();
            }
        }

        void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The percentage is scaled to an event count with integer division; for example,
            // TotalCount 40 at 25 percent gives 10, and if cacheProgress was 6, 4 steps are added.
            int newprocess = this.TotalCount * e.ProgressPercentage / 100;

            ShowProgressStep(newprocess - cacheProgress, true);
            cacheProgress = newprocess;

            this.OnSaveProgress(this, new ProgressChangedEventArgs(cacheProgress, this));
        }

        #endregion

        public override void PrepareTransfer()
        {
            StepState = StepStates.Loading;
            if (destDevice.CalendarManager != null)
            {
                // Each manager is loaded only when not already in the Loaded state, and each load
                // blocks until done, so Transfer and TransferCalendars can read their Calendars
                // and Events.
                if (destDevice.CalendarManager.SyncState != SyncState.Loaded)
                {
                    PhoneTransferTrace.Log(ResourceStringTable.ReadEncodedString(10307));

                    curTask = destDevice.CalendarManager.Load(null, null);
                    bool b = curTask.WaitDone();
                    curTask = null;
                }
            }
            if (sourceDevice.CalendarManager != null)
            {
                if (sourceDevice.CalendarManager.SyncState != SyncState.Loaded)
                {
                    PhoneTransferTrace.Log(ResourceStringTable.ReadEncodedString(10307));

                    curTask = sourceDevice.CalendarManager.Load(null, null);
                    curTask.WaitDone();
                    curTask = null;
                }
            }
            StepState = StepStates.Loaded;
        }
    }
}
