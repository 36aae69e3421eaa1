/*
 * Holds the messages of one SmsThread, loads them from the device and saves pending changes in
 * chronological order. Load asks SmsOperator for every message when the thread is the all-messages
 * thread, or otherwise for one thread id. OnLoadThreadSms rebuilds the list and recomputes the
 * thread's counts. Save sorts by time, collects each changed item's save task into one
 * MultiIQQueryTask, and OnSaveSms refreshes the thread summary when the batch succeeds. The
 * syncState field follows these phases: InSync or InSave while running, then Finish or Fail.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Common;


namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// 短信列表
    /// </summary>
    /// 
    class SmsItemList : DataItemList<SmsItem, ISmsItem>, ISmsItemList
    {
        private SmsThread thread;
        private SyncState syncState;

        internal SmsItemList(SmsThread thread)
        {
            this.thread = thread; 
        }
        #region Load
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.InSync;
            if (thread.IsAllThread)
            {
                return SmsOperator.LoadSms(thread.Session, OnLoadThreadSms, callback, userState);
            }
            else
            {
                return SmsOperator.LoadSms(thread.Session, thread.Id, OnLoadThreadSms,callback,userState);
            }
        }

        /// <summary>
        /// Replaces the whole list with the response; on any non-response state the list is left as
        /// it was and the state becomes Fail.
        /// </summary>
        private void OnLoadThreadSms(object sender, IQResponseEventArgs args)
        {
            if (args.State == IQResponseType.response)
            {
                this.ListClear();
                int unReadCount = 0;
                SmsResponse response = args.GetResponse<SmsResponse>();
                if (response.items != null)
                {
                    foreach (SmsResponse.SmsNode node in response.items)
                    {
                        SmsItem smsItem = new SmsItem(thread, node);
                        // Only unread messages with SendState Inbox count toward the thread's
                        // unread total.
                        if (smsItem.SendState == SmsSendState.Inbox)
                        {
                            if (!smsItem.Read)
                            {
                                unReadCount ++;
                            }
                        }
                        this.ListAdd(smsItem);
                        // Loaded items are accepted so they do not appear in GetChanges on the
                        // next save.
                        smsItem.AcceptChanges();
                    }
                }
                thread.MessageCount = Count;
                thread.UnReadCount = unReadCount;
                thread.AllRead = (unReadCount == 0);
                // Only thread 0 takes its snippet and time from the last loaded item.
                if (thread.Id == 0)
                {
                    if (Count > 0)
                    {
                        ISmsItem lastItem = this[Count - 1];
                        thread.Snippet = lastItem.Body;
                        thread.Time = lastItem.Time;
                    }
                }
                thread.AcceptChanges();
                this.syncState = SyncState.Finish;
            }
            else
            {
                this.syncState = SyncState.Fail;
            }
            if (args.UserState is SyncCompletedHandler)
            {
                ((SyncCompletedHandler)args.UserState)(this, args.ToSyncCompletedEventArgs(null));
            }
        }
        

        #endregion
        #region Save
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback,null,userState);
        }
        /// <summary>
        /// Sorts before collecting changes, so saves are queued in time order; items whose
        /// GetSaveTask returns null are added to the batch as null.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, 
            SyncItemCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.InSave;
            ListSort(TimeComparer);
            MultiIQQueryTask task = new MultiIQQueryTask(thread.Session,
                this.OnSaveSms, allCompleted, userState);
            foreach (SmsItem change in GetChanges())
            {
                task.Add(change.GetSaveTask(callback, userState));
            }
            task.Start();
            return task;
        }
        /// <summary>
        /// Orders by time, and on equal times by id; for example, two items at the same minute with
        /// ids 3 and 7 compare as -1.
        /// </summary>
        private int TimeComparer(SmsItem a, SmsItem b)
        {
            int v = a.Time.CompareTo(b.Time);
            if (v == 0)
            {
                v = a.Id.CompareTo(b.Id);
            }
            return v;
        }
        /// <summary>
        /// Runs after the batch completes. On failure nothing is updated and syncState stays
        /// InSave.
        /// </summary>
        private void OnSaveSms(object sender, SyncCompletedEventArgs args)
        {
            if (args.Result == SyncResult.SucceedCompleted)
            {
                // An unchanged thread is edited and accepted so the refresh does not leave it
                // modified; a thread that already has pending changes keeps them, with these
                // values included.
                bool beginEdit = (thread.ItemState == DataItemState.UnChanged);
                if (beginEdit)
                {
                    thread.BeginEdit();
                }
                thread.MessageCount = this.Count;
                if (thread.Id == 0 && Count>0)
                {
                    ISmsItem lastItem = this[this.Count - 1];
                    thread.Snippet = lastItem.Body;
                    thread.Time = lastItem.Time;
                }
                if (beginEdit)
                {
                    thread.EndEdit();
                    thread.AcceptChanges();
                }
                this.syncState = SyncState.Finish;
            }
        }
        #endregion
        
        #region IList<ISmsItem> Members

        ISmsItem ISmsItemList.Find(int id)
        {
            return Find(id);
        }

        public SmsItem Find(int id)
        {
            foreach (SmsItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        #region Add
        /// <summary>
        /// Creates an item with a fresh local id, the current local time and SendState Inbox, then
        /// adds it as a pending change.
        /// </summary>
        public SmsItem Add(SmsType smsType, string number, string body)
        {
            SmsItem item = new SmsItem(thread);
            item.SmsType = smsType;
            item.Number = number;
            item.Body = body;
            item.Time = DateTime.Now;
            item.SendState = SmsSendState.Inbox;
            Add(item);
            return item;
        }

        ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body)
        {
            return Add(smsType, number, body);
        }
        #endregion

        #region Unread count

        /// <summary>
        /// Counts every unread item, whatever its SendState, unlike the unread total computed
        /// during load, which counts only Inbox items.
        /// </summary>
        public int UnreadCount
        {
            get 
            {
                int v = 0;
                foreach (ISmsItem item in this)
                {
                    if (!item.Read)
                    {
                        v++;
                    }
                }
                return v;
            }
        }

        #endregion

        void ISmsItemList.Clear()
        {
            Clear();
        }
        bool ISmsItemList.Remove(ISmsItem value)
        {
            return Remove(value);
        }
        void ISmsItemList.RemoveAt(int index)
        {
            RemoveAt(index);
        }
        ISmsItem ISmsItemList.this[int index]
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
                return MobileSyncMethods.Read | MobileSyncMethods.Write;
            }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.New | MobileSyncSupports.Modified;
            }
        }
        #endregion
    }
}
