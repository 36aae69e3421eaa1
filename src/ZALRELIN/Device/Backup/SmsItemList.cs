/*
 * Holds the messages of one SmsThread and hands out per-thread ids for new messages. It marks the
 * thread modified when messages are added, removed or cleared. Loading and saving do nothing at
 * this level: SmsThreadList.OnLoad fills the list with ListAdd, and SmsThreadList.OnSave gathers
 * its records into the thread's record.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup
{
    using Serialization;

    internal class SmsItemList : ReadWriteSyncItemList<SmsItem, ISmsItem>, ISmsItemList
    {
        #region Field
        private SmsThread thread;

        /// <summary>
        /// Highest id handed out or seen. It never goes down, so ids of removed messages are not
        /// reused.
        /// </summary>
        private int maxId = 0;
        #endregion
        
        #region Constructor
        internal SmsItemList(SmsThread thread)
        {
            this.thread = thread;
        }
        #endregion

        #region Protectetd Methods
        /// <summary>
        /// The thread is marked only while it is Original, so a thread that is already marked keeps
        /// its state.
        /// </summary>
        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);
            switch (e.Action)
            {
                default:
                    break;
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Clear:
                    if (this.thread.ItemState == DataItemState.Original)
                    {
                        this.thread.SetModified();
                    }
                    break;
            }
        }

        /// <summary>
        /// Nothing to read here; the items arrive through SmsThreadList.OnLoad.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        /// <summary>
        /// 列表的保存是通过SmsThreadList完成
        /// </summary>
        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }
        #endregion

        #region ISmsItemList Members
        ISmsItem ISmsItemList.Find(int id)
        {
            return this.Find(id);
        }
        /// <summary>
        /// Linear scan that returns the first item with this id, or null.
        /// </summary>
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
        /// <summary>
        /// Numbering is per thread and starts at 1. It continues after the highest id already in
        /// the list, so loaded messages advance it.
        /// </summary>
        public SmsItem Add()
        {
            SmsItem item = new SmsItem(this.thread);
            // Rescans on every call, because loaded items enter through ListAdd and never touch
            // maxId. For example, ids 1, 2 and 7 give a new id of 8.
            foreach (SmsItem existing in this)
            {
                if (existing.Id > this.maxId)
                {
                    this.maxId = existing.Id;
                }
            }
            item.Id = ++this.maxId;
            this.Add(item);
            return item;
        }
        /// <summary>
        /// The parameterless Add has already put the item in the list, so these fields are filled
        /// in after it is added.
        /// </summary>
        public SmsItem Add(SmsType smsType, string number, string body)
        {
            SmsItem item = this.Add();
            item.SmsType = smsType;
            item.Number = number;
            item.Body = body;
            // Time is stored in UTC, converted from the local current time.
            item.Time = Util.LocalToUtc(DateTime.Now);
            item.SendState = SmsSendState.Before;
            return item;
        }
        ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body)
        {
            return this.Add(smsType, number, body);
        }
        /// <summary>
        /// Recounted on each read: three items with one unread give 1.
        /// </summary>
        public int UnreadCount
        {
            get
            {
                int unreadCount = 0;
                foreach (ISmsItem item in this)
                {
                    if (!item.Read)
                    {
                        unreadCount++;
                    }
                }
                return unreadCount;
            }
        }
        void ISmsItemList.Clear()
        {
            base.Clear();
        }
        bool ISmsItemList.Remove(ISmsItem value)
        {
            return base.Remove(value);
        }
        void ISmsItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
        ISmsItem ISmsItemList.this[int index]
        {
            get
            {
                return base[index];
            }
        }
        #endregion
    }
}
