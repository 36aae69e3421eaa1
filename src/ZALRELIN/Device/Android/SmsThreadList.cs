/*
 * Holds the conversation threads of an SMSManager, loads them from the device and saves changed
 * threads. OnLoadThreads rebuilds the list from the thread response, then builds a thread with id
 * 0, loads its messages synchronously and keeps it only if it has any. Save sorts threads by time,
 * filling in missing times from their messages, and batches each changed thread's save task into
 * one MultiIQQueryTask. Statistics members pass through to the device's Msg statistics item, which
 * SmsItem marks dirty after adds and deletes.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Common;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;


namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// 会话组
    /// </summary>
    /// 
    class SmsThreadList : DataItemList<SmsThread, ISmsThread>, ISmsThreadList, IMobileStatistics
    {
        private SMSManager owner;
        private SyncState syncState;


        // Methods
        internal SmsThreadList(SMSManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Drops all threads without recording deletions and marks the list as not synced.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.NotSync;
            this.ListClear();
        }


        #region Load and Save
        // Methods


        #region Load
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.InSync;
            return SmsOperator.LoadThreads(owner.Session, OnLoadThreads, callback, userState);
        }

        /// <summary>
        /// On a non-response state the list is kept and the state becomes Fail; no caller callback
        /// is invoked here.
        /// </summary>
        private void OnLoadThreads(object sender, IQResponseEventArgs args)
        {
            if (args.State == IQResponseType.response)
            {
                this.ListClear();

                SmsThread thread;
                SmsThreadResponse response = args.GetResponse<SmsThreadResponse>();
                if (response.items != null)
                {
                    // The contact manager is asked to ensure its load before threads are built
                    // from the nodes.
                    bool isLoadHomeContact = owner.Device.ContactManager.EnsureLoad();
                    foreach (SmsThreadResponse.SmsThreadNode node in response.items)
                    {
                        thread = new SmsThread(owner, node);
                        Add(thread);
                        thread.AcceptChanges();
                    }
                }
                // Thread 0 collects messages loaded outside the listed threads; WaitDone(-1)
                // blocks until its load finishes, so its count is known before deciding to add it.
                thread = new SmsThread(owner, 0, string.Empty, 0,string.Empty, string.Empty, DateTime.Now, false);
                IAsyncTask load_task = thread.Items.Load(null, null);
                load_task.WaitDone(-1);
                if (thread.Items.Count > 0)
                {
                    Add(thread);
                    thread.AcceptChanges();
                }

                this.syncState = SyncState.Finish;
            }
            else
            {
                this.syncState = SyncState.Fail;
            }
        }
        #endregion

        #region Save
        public IAsyncTask Save(SyncCompletedHandler callback,object userState)
        {
            return Save(callback, null, userState);
        }
        /// <summary>
        /// Sorts by time before collecting changes, then starts one batch with every changed
        /// thread's save task.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, 
            SyncItemCompletedHandler callback,object userState)
        {
            this.syncState = SyncState.InSave;
            ListSort(TimeComparer);
            MultiIQQueryTask task = new MultiIQQueryTask(owner.Session,
                this.OnSaveSmsThread, allCompleted, userState);
            foreach (SmsThread change in GetChanges())
            {
                task.Add(change.GetSaveTask(callback, userState));
            }
            task.Start();
            return task;
        }
        /// <summary>
        /// Has a side effect: a thread whose Time is MinValue gets the latest time among its
        /// messages. For example, messages at 09:00 and 11:30 set it to 11:30, while a thread with
        /// no messages keeps MinValue. Equal times fall back to id order.
        /// </summary>
        private int TimeComparer(SmsThread a, SmsThread b)
        {
            if (a.Time == DateTime.MinValue && a.Items!=null)
            {
                DateTime maxTime = DateTime.MinValue;
                foreach (ISmsItem item in a.Items)
                {
                    if (item.Time > maxTime)
                    {
                        maxTime = item.Time;
                    }
                }
                a.Time = maxTime;
            }

            if (b.Time == DateTime.MinValue)
            {
                if (b.Items!=null)
                {
                    DateTime maxTime = DateTime.MinValue;
                    foreach (ISmsItem item in b.Items)
                    {
                        if (item.Time > maxTime)
                        {
                            maxTime = item.Time;
                        }
                    }
                    b.Time = maxTime;
                }
            }
            
            int v = a.Time.CompareTo(b.Time);
            if (v == 0)
            {
                v = a.Id.CompareTo(b.Id);
            }
            return v;
        }
        /// <summary>
        /// Only success sets Finish; on failure syncState stays InSave.
        /// </summary>
        private void OnSaveSmsThread(object sender, SyncCompletedEventArgs args)
        {
            if(args.Result == SyncResult.SucceedCompleted)
            {
                this.syncState = SyncState.Finish;
            }
        }
        #endregion


        #endregion


        #region IList<ISmsThread> Members

        ISmsThread ISmsThreadList.Find(int id)
        {
            return Find(id);
        }

        public SmsThread Find(int id)
        {
            foreach (SmsThread thread in this)
            {
                if (thread.Id == id)
                {
                    return thread;
                }
            }
            return null;
        }

        ISmsThread ISmsThreadList.Find(string[] numbers)
        {
            return Find(numbers);
        }

        /// <summary>
        /// Threads are matched on their full number set with Utils.StringArrayEquals, and the first
        /// match is returned.
        /// </summary>
        public SmsThread Find(string[] numbers)
        {
            foreach (SmsThread thread in this)
            {
                if (Utils.StringArrayEquals(thread.Numbers, numbers))
                {
                    return thread;
                }
            }
            return null;
        }

        #region Add
        ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime)
        {
            // Adding through this overload marks the whole list as not synced.
            this.SyncState = SyncState.NotSync;
            SmsThread thread = new SmsThread(owner, id,
                numbers, lastTime);
            Add(thread);
            return thread;
        }

        /// <summary>
        /// Adds a thread with the given id, an empty number and name, contact 0 and the current
        /// time.
        /// </summary>
        ISmsThread ISmsThreadList.Add(int id)
        {
            return Add(id, string.Empty, 0, string.Empty, string.Empty, DateTime.Now);
        }
        public SmsThread Add(int id, string number, int contactId, string name, string content, DateTime time)
        {
            SmsThread thread = new SmsThread(owner, id, number, contactId, name, content, time);
            Add(thread);
            return thread;
        }
        #endregion

        void ISmsThreadList.Clear()
        {
            Clear();
        }
        bool ISmsThreadList.Remove(ISmsThread value)
        {
            return Remove(value);
        }
        void ISmsThreadList.RemoveAt(int index)
        {
            RemoveAt(index);
        }
        ISmsThread ISmsThreadList.this[int index]
        {
            get
            {
                return this[index];
            }
        }
        #endregion


        #region IMobileReadSync Members

        int IMobileReadSync.SyncVersion
        {
            get { return this.SyncVersion; }
        }
        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Read | MobileSyncMethods.Write | MobileSyncMethods.Statistics | MobileSyncMethods.Transaction | MobileSyncMethods.RemoteMode;
            }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
            internal set
            {
                this.syncState = value;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Read | MobileSyncSupports.New | MobileSyncSupports.Modified;
            }
        }
        #endregion


        #region IMobileStatistics Members

        public IStatItem StatItem
        {
            get { return owner.Device.Statistics.Msg; }
        }

        /// <summary>
        /// Flags the shared Msg statistics item so its values are treated as stale; SmsItem calls
        /// this after add and delete responses.
        /// </summary>
        internal void MarkStatDirtied()
        {
            ((StatItem)owner.Device.Statistics.Msg).IsDirtied = true;
        }

        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            return owner.Device.Statistics.Load(completed,userState);
        }

        public SyncState StatState
        {
            get { return owner.Device.Statistics.SyncState; }
        }

        #endregion


    }
}
