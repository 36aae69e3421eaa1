/*
 * Loads and saves all SMS threads and their messages as one MessageContent in the device file
 * Messages.list, and hands out thread ids. OnLoad rebuilds the threads and items from the file and
 * accepts their changes. OnSave assembles the thread, item and attachment records and accepts
 * changes only when the file write succeeds. The owning SMSManager supplies the device FileManager
 * and checks the loaded state before saves.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;


namespace ZALRELIN.Device.Backup
{
    using Serialization;

    internal class SmsThreadList : ReadWriteSyncItemList<SmsThread, ISmsThread>, ISmsThreadList
    {
        #region Field
        private const string SMSListName = "Messages.list";

        private SMSManager owner;

        /// <summary>
        /// Highest thread id seen while loading or handed out by Add; each new thread takes the
        /// next value.
        /// </summary>
        private int maxId = 0;
        #endregion
        
        #region Constructor
        internal SmsThreadList(SMSManager owner)
        {
            this.owner = owner;
        }
        #endregion

        #region Protectetd Methods
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clearing first keeps a reload from duplicating threads already in memory.
            this.ListClear();
            MessageContent content = this.owner.Device.FileManager.LoadPList<MessageContent>(SMSListName);
            // With no content the list stays empty, but it is still marked Loaded below.
            if (content != null)
            {
                foreach (MsgThreadRecord threadRecord in content.Threads)
                {
                    SmsThread thread = new SmsThread(this.owner, threadRecord);
                    this.ListAdd(thread);
                    // Threads with ids 3, 9 and 5 leave the counter at 9, so the next added thread
                    // gets 10.
                    if (thread.Id > this.maxId)
                    {
                        this.maxId = thread.Id;
                    }
                    // Accepting changes on the thread here, and on each item below, leaves freshly
                    // loaded data with no pending changes.
                    thread.AcceptChanges();
                    foreach (MsgItemRecord itemRecord in threadRecord.Items)
                    {
                        SmsItem item = new SmsItem(thread, itemRecord);
                        thread.Items.ListAdd(item);
                        item.AcceptChanges();
                    }
                }
            }
            // SMSManager.PrepareSave checks this state so that it can skip loading again.
            this.syncState = SyncState.Loaded;
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            MessageContent content = new MessageContent();
            content.Threads = this.GetRecords<MsgThreadRecord>();
            // Nested arrays and counts are set on thread.Record and item.Record in this loop,
            // after the top-level thread array has been taken.
            foreach (SmsThread thread in this)
            {
                MsgThreadRecord threadRecord = thread.Record;
                threadRecord.Items = thread.Items.GetRecords<MsgItemRecord>();
                foreach (SmsItem item in thread.Items)
                {
                    MsgItemRecord itemRecord = item.Record;
                    itemRecord.Attachments = item.Attachments.GetRecords<MsgAttachmentRecord>();
                }
                // Both values come from the live items: 4 messages with none unread give
                // MessageCount 4 and AllRead true.
                threadRecord.MessageCount = thread.Items.Count;
                threadRecord.AllRead = (thread.UnReadCount == 0);
            }
            bool saved = this.owner.Device.FileManager.SavePList(SMSListName, content);
            // Changes are accepted only when the write succeeds, so after a failed save the
            // threads remain changed.
            if (saved)
            {
                this.AcceptChanges();
            }
            return saved;
        }
        #endregion


        #region ISmsThreadList
        ISmsThread ISmsThreadList.Find(int id)
        {
            return this.Find(id);
        }
        /// <summary>
        /// Linear scan that returns the first thread with this id, or null.
        /// </summary>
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
            return this.Find(numbers);
        }

        /// <summary>
        /// Returns the first thread whose numbers Utils.StringArrayEquals matches, or null.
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
        ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime)
        {
            // The id argument goes to the constructor, but the next counter value then replaces
            // Id.
            SmsThread thread = new SmsThread(this.owner, id, numbers, lastTime);
            thread.Id = ++this.maxId;
            this.Add(thread);
            return thread;
        }
        ISmsThread ISmsThreadList.Add(int id)
        {
            // Fills in empty strings, contact id 0 and the current local time.
            return this.Add(id, string.Empty, 0, string.Empty, string.Empty, DateTime.Now);
        }
        /// <summary>
        /// The counter starts at 0, so the first thread added gets Id 1. The counter is
        /// advanced past the ids of loaded threads.
        /// </summary>
        public SmsThread Add(int id, string number, int contactId, string name, string content, DateTime time)
        {
            SmsThread thread = new SmsThread(this.owner, id, number, contactId, name, content, time);
            // Pre-increment: a counter at 9 gives this thread 10 and leaves the counter at 10.
            thread.Id = ++this.maxId;
            this.Add(thread);
            return thread;
        }
        void ISmsThreadList.Clear()
        {
            base.Clear();
        }
        bool ISmsThreadList.Remove(ISmsThread value)
        {
            return base.Remove(value);
        }
        void ISmsThreadList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
        ISmsThread ISmsThreadList.this[int index]
        {
            get
            {
                return base[index];
            }
        }
        #endregion
    }
}
