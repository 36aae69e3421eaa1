/*
 * Represents one message in a thread, with all its fields kept in a MsgItemRecord. Every
 * constructor chains to the thread-only one, which creates the attachment list and copies the
 * thread id into the record. The record constructor then swaps in the stored record and wraps each
 * of its attachment records. Time is held as UTC in the record and converted to local time on
 * access. Save writes nothing and returns a DummyAsyncTask.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class SmsItem : DataItem<MsgItemRecord>, ISmsItem
    {
        private SmsThread thread;
        private AttachmentList attachmentList;

        /// <summary>
        /// Runs first for every constructor. thread must not be null, since its Id is read here.
        /// </summary>
        internal SmsItem(SmsThread thread)
        {
            this.thread = thread;
			attachmentList = new AttachmentList(this);
			Record.ThreadId = thread.Id;
			
        }

        internal SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType) : this(thread)
        {
            Record.Number = toNumber;
            Record.Content = content;
            Record.SmsType = smsType;
        }

        internal SmsItem(SmsThread thread, MsgItemRecord record) : this(thread)
        {
            // Replacing the record drops the ThreadId set by the chained constructor; the loaded
            // record keeps its own. Each stored attachment record is then wrapped and added to
            // this item's list.
            Record = record;
            if (record.Attachments != null)
            {
                foreach (MsgAttachmentRecord attachmentRecord in record.Attachments)
                {
                    Attachment atchment = new Attachment(this, attachmentRecord);
                    attachmentList.Add(atchment);
                }
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        #region IMessageItem
        public Int32 Id
        {
            get { return Record.Id; }
            internal set { Record.Id = value; }
        }

        public SmsThread Thread
        {
            get { return this.thread; }
        }

        public string Number
        {
            get { return Record.Number; }
            set { Record.Number = value; }
        }

        public string Body
        {
            get { return Record.Content; }
            set { Record.Content = value; }
        }

        public SmsType SmsType
        {
            get { return Record.SmsType; }
            set { Record.SmsType = value; }
        }

        /// <summary>
        /// The record holds UTC. DateTime.MinValue passes through both conversions unchanged.
        /// </summary>
        public DateTime Time
        {
            get { return Util.UtcToLocal(Record.Time); }
            set { Record.Time = Util.LocalToUtc(value); }
        }

        public SmsSendState SendState
        {
            get { return Record.SendState; }
            set { Record.SendState = value; }
        }

        public string ContactId
        {
            get { return Record.ContactId; }
            set { Record.ContactId = value; }
        }

        /// <summary>
        /// Read from the owning thread, not from the record's ThreadId; returns 0 when there is no
        /// thread.
        /// </summary>
        public Int32 ThreadId
        {
            get { return (thread != null) ? thread.Id: 0; }
        }

        public Boolean Locked
        {
            get { return Record.Locked; }
            set { Record.Locked = value; }
        }

        public Boolean Read
        {
            get { return Record.Read; }
            set { Record.Read = value; }
        }

        /// <summary>
        /// Both Attachments properties return the same list instance.
        /// </summary>
        IAttachmentList ISmsItem.Attachments
        {
            get { return this.attachmentList; }
        }

        public AttachmentList Attachments
        {
            get { return this.attachmentList; }
        }

        public string Subject
        {
            get { return Record.Subject; }
            set { Record.Subject = value; }
        }

        #endregion
    }
}
