/*
 * Maps one SMS or MMS between the device protocol's SmsNode and local fields, and drives its save
 * and send traffic. FromNode fills the SmsRecord from a server node and rebuilds attachments, and
 * ToNode builds the node sent back in an SmsUpdateQuery. GetSaveTask picks add, update or remove
 * from the item state, and the response handlers copy server ids back and accept changes. Send
 * pushes a chat packet, and the notify response goes through OnReceiveSms, which may move the item
 * out of thread 0 into its real thread. Local ids come from the owning SMSManager's shared maxId
 * counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;


namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// 短信
    /// </summary>
    /// 
    class SmsItem : DataItem<SmsItem.SmsRecord>, ISmsItem
    {
        #region SmsRecord

        /// <summary>
        /// Plain field bag holding the state of one message; the SmsItem properties read and write
        /// these fields directly.
        /// </summary>
        public class SmsRecord : DataRecord
        {
            public int id;
            public string subject;
            public string content;
            public string number;
            public SmsType smstype;
            public DateTime time;
            public SmsSendState sendstate;
            public string contactid;
            public int threadid;
            public bool locked;
            public bool read;

            public SmsRecord()
            {
            }

            public void FromNode(SmsResponse.SmsNode node,SmsItem smsItem)
            {
                id = node.id;
                // A null body is stored as a single space, not as null or an empty string.
                content = ((node.content == null) ? " " : node.content);
                // When the node carries a pdu, the MMS subject from it takes precedence over the
                // plain subject field.
                subject = (node.pdu != null) ? node.pdu.sub : node.subject;
                number = node.number;
                smstype = node.smstype;
                time = AndroidUtils.UTCToDateTime(node.time);
                sendstate = (SmsSendState)node.type;
                contactid = node.contactid.ToString(CultureInfo.InvariantCulture);
                threadid = node.threadid;
                locked = (node.locked != 0);
                read = (node.read != 0);

                // Any part list marks the message as MMS, and its time is converted with the
                // seconds-based helper instead of UTCToDateTime.
                if (node.parts != null && node.parts.Length > 0)
                {
                    smstype = SmsType.MmsPush;
                    time = AndroidUtils.UTCToDateTimeAddSeconds(node.time);
                    foreach (SmsResponse.part part in node.parts)
                    {
                        // The SMIL layout part is skipped; only content parts become Attachment
                        // objects.
                        if (!string.Equals(part.ct,"application/smil",StringComparison.OrdinalIgnoreCase))
                        {
                            Attachment attachment = new Attachment(smsItem, part);
                            // The pdu size is copied onto the attachment only when there is
                            // exactly one part, since it cannot be split across several.
                            if (node.pdu != null && node.parts.Length == 1)
                            {
                                attachment.Size = node.pdu.m__size;
                            }
                            smsItem.Attachments.ListAdd(attachment);
                            // Accepted at once so attachments loaded from the device do not count
                            // as pending changes.
                            attachment.AcceptChanges();
                        }
                    }
                }
            }
            #region ToNode
            /// <summary>
            /// Builds the wire node for a save: New and Modified send the full message, while
            /// Detached and Deleted send only the id with a Remove state.
            /// </summary>
            public SmsResponse.SmsNode ToNode(DataItemState state,SmsItem smsItem)
            {
                SmsResponse.SmsNode node = new SmsResponse.SmsNode();
                node.id = this.id;
                switch (state)
                {
                    case DataItemState.New:
                        node.state = DataUpdateState.Add;
                        // Falls through so a new item is sent with the same fields as a modified
                        // one, plus the Add state.
                        goto case DataItemState.Modified;
                    case DataItemState.Modified:
                        node.subject = this.subject;
                        node.content = this.content;
                        node.number = this.number;
                        node.smstype = this.smstype;
                        node.time = AndroidUtils.DateTimeToUTC(this.time);
                        node.type = (PacketSmsSendState)this.sendstate;
                        // The thread id is taken from the owning thread, not from the record's
                        // threadid.
                        node.threadid = smsItem.thread.Id;
                        node.locked = (!this.locked ? 0 : 1);
                        node.read = (!this.read ? 0 : 1);
                        // An empty subject is sent as null.
                        node.subject = !string.IsNullOrEmpty(this.subject) ? this.subject : null;
                        //attach
                        List<SmsResponse.part> parts = new List<SmsResponse.part>(); ;
                        // Reads the attachments field, not the property, so an item whose list was
                        // never created is sent as plain SMS without creating one.
                        if (smsItem.attachments != null && smsItem.attachments.Count > 0)
                        {
                            node.smstype = SmsType.MmsPush;
                            node.pdu = new SmsResponse.pdu();
                            node.pdu.sub = this.subject;
                            node.time = AndroidUtils.DateTimeToUTCSeconds(this.time);
                            foreach (IAttachment itemIAttachment in smsItem.attachments)
                            {
                                Attachment item = (Attachment)itemIAttachment;
                                SmsResponse.part part = item.Record.ToNode(item.ItemState);
                                parts.Add(part);
                                // The pdu size is the sum of all attachment sizes, each cast to
                                // int.
                                node.pdu.m__size += (int)item.Size;
                            }
                            // A generated SMIL part is appended after every attachment, so the
                            // parts sent number the attachments plus one.
                            SmsResponse.part smil = new SmsResponse.part();
                            smil.cl = smil.name = "smil.xml";
                            smil.cid = "<smil>";
                            smil.text = smsItem.attachments.GetSmilXML();
                            smil.ct = "application/smil";
                            parts.Add(smil);

                            node.parts = parts.ToArray();
                        }

                        break;
                    case DataItemState.Detached:
                    case DataItemState.Deleted:
                        node.state = DataUpdateState.Remove;
                        break;
                }
                return node;
            }
            #endregion
        }


        #endregion
        #region Save operation

        /// <summary>
        /// Queues the save task on the manager through AddTaskDelayCommit and returns it.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            IQQueryTask task = GetSaveTask(completed, userState);
            thread.Owner.AddTaskDelayCommit(task);
            return task;
        }
        /// <summary>
        /// Returns null when nothing has to go to the device: unchanged items, deleted items that
        /// never got an id, and detached items outside a transaction.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            switch (ItemState)
            {
                case DataItemState.New:
                    return GetSaveTask(MediaAction.add, OnAddSms, completed, userState);
                case DataItemState.Deleted:
                    // An id of 0 means the item was never saved, so the delete is done locally:
                    // changes are accepted and the completion handler fires at once with success.
                    if (Id == 0)
                    {
                        AcceptChanges();
                        if (completed != null)
                        {
                            completed(this, new SyncItemCompletedEventArgs(userState,
                                 this, SyncResult.SucceedCompleted, 0, string.Empty, SyncItemAction.AsyncSaveRecord));
                        }
                        break;
                    }
                    return GetSaveTask(MediaAction.remove, OnDeleteSms, completed, userState);
                case DataItemState.Modified:
                    return GetSaveTask(MediaAction.update, OnUpdateSms, completed, userState);
                case DataItemState.Detached:
                    // A detached item with an id is removed on the device only inside a
                    // transaction, and the remove runs with no response handler.
                    if ( Id != 0)
                    {
                        if (thread.Owner.InTransaction)
                        {
                            return GetSaveTask(MediaAction.remove, null, completed, userState);
                        }
                    }
                    break;
            }
            return null;
        }

        private IQQueryTask GetSaveTask(MediaAction action,IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
        {
            IQPacket packet = new IQPacket(IQPacketType.set,
                        new SmsUpdateQuery(action, Record.ToNode(ItemState,this)));

            return new DataItemIQQueryTask(this, packet, callback, completed, userState);
        }
        /// <summary>
        /// Handles the add response: marks the message statistics dirty and copies server ids onto
        /// the item and its attachments.
        /// </summary>
        private void OnAddSms(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                thread.Owner.Threads.MarkStatDirtied();

                SmsResponse response = e.GetResponse<SmsResponse>();
                if (response.items == null)
                {
                    return;
                }
                foreach (SmsResponse.SmsNode node in response.items)
                {
                    // Only nodes with a non-zero oldid update this item.
                    if (node.oldid == 0)//old ID = 0, local add,else modify.
                    {
                        continue;
                    }
                    this.Id = node.id;
                    if (node.parts != null && node.parts.Length > 0)
                    {
                        if (this.Attachments != null)
                        {
                            // The count check matches the layout ToNode sent, attachments first
                            // and the SMIL part last; ids are copied by position for the first
                            // Count parts, so the trailing SMIL part gets no attachment.
                            if (this.Attachments.Count == node.parts.Length - 1)
                            {
                                for (int index = 0; index < node.parts.Length; index++)
                                {
                                    if (index < this.Attachments.Count)
                                    {
                                        Attachment attachment = this.Attachments[index] as Attachment;
                                        attachment.Id = node.parts[index].id;
                                        attachment.AcceptChanges();
                                    }
                                }
                            }
                        }
                    }
                    this.AcceptChanges();
                }
            }
        }
        private void OnUpdateSms(object sender, IQResponseEventArgs e)
        {
        }
        private void OnDeleteSms(object sender, IQResponseEventArgs e)
        {
            thread.Owner.Threads.MarkStatDirtied();
        }

        #endregion


        #region Send
        /// <summary>
        /// Sends the number and body as a chat message and marks the item InSending until
        /// OnSendNotify reports the result.
        /// </summary>
        public IAsyncTask Send(Session session, SyncCompletedHandler completed)
        {
            MsgBody body = new SmsMsgBody(Number, Body);
            MsgPacket packet = new MsgPacket(MsgPacketType.chat, body);
            this.SendState = SmsSendState.InSending;
            IAsyncTask sendTask = session.SendMsgPacket(packet, this.OnSendNotify,completed);

            sendTask.ProgressChanged += new ProgressChangedEventHandler(task_ProgressChanged);
            return sendTask;
        }

        private void task_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress of 25 percent or more, below 100, sets the state to Queued; lower values
            // and 100 leave it unchanged.
            if (e.ProgressPercentage >= 50 && e.ProgressPercentage < 100)
            {
                this.SendState = SmsSendState.Queued;
            }
            else if(e.ProgressPercentage >= 25)
            {
                this.SendState = SmsSendState.Queued;
            }
        }

        /// <summary>
        /// Applies a message node from the device to this item and raises the SMS notification; a
        /// null sms leaves the item unchanged.
        /// </summary>
        internal void OnReceiveSms(ReceiveSmsMsgBody msg)
        {
            if (msg.sms != null)
            {
                this.Record.FromNode(msg.sms,this);

                int id = msg.sms.threadid;

                // Items in thread 0 are moved into the thread with the server's thread id, which
                // is created from this message's number, contact, name, body and time if the list
                // has none.
                if (this.Thread.Id == 0)
                {
                    SmsThread thread = this.Thread.Owner.Threads.Find(id);
                    if (thread == null)
                    {
                        thread = this.Thread.Owner.Threads.Add(id, this.Record.number,
                            msg.sms.contactid, msg.sms.name, this.Record.content, this.Record.time);
                    }
                    this.Thread.Items.ListRemove(this);
                    thread.Items.Add(this);
                    this.thread = thread;
                }
                // The display name is read after any move, so it is the name of the thread the
                // message now belongs to.
                string displayName = this.Thread.DisplayName;

                // The thread's count, snippet and time are refreshed from this message and
                // accepted, so these updates are not left as pending changes.
                this.Thread.MessageCount = this.Thread.Items == null ? 0 : this.Thread.Items.Count;
                this.Thread.Snippet = this.Body;
                this.Thread.Time = this.Time;
                this.Thread.AcceptChanges();
                this.AcceptChanges();

                this.Thread.Owner.OnSmsNotification(
                    new SmsNotificationEventArgs(this.Thread, this,
                        this.Number, displayName, this.Body, SmsDirection.Srv2MT));
            }
        }
        /// <summary>
        /// A notify response means the device sent the message: the state becomes Finish and the
        /// returned node is applied. Any other response state sets Fail.
        /// </summary>
        private void OnSendNotify(object sender, MsgResponseEventArgs e)
        {
            if (e.State == MsgResponseType.notify)
            {
                ReceiveSmsMsgBody body = e.GetBody<ReceiveSmsMsgBody>();
                this.SendState = SmsSendState.Finish;
                this.OnReceiveSms(body);
            }
            else
            {
                this.SendState = SmsSendState.Fail;
            }
            // The completion handler is called only when the response carries a
            // SyncCompletedHandler as its user state.
            if (e.UserState is SyncCompletedHandler)
            {
                ((SyncCompletedHandler)e.UserState)(this, e.ToSyncCompletedEventArgs(null));
            }
        }
        #endregion

        private SmsThread thread;
        private AttachmentList attachments;
        #region Constructors

        /// <summary>
        /// Gives a new item the next local id from the manager's shared counter; for example, with
        /// maxId at 1005 the item gets 1006 and maxId becomes 1006.
        /// </summary>
        internal SmsItem(SmsThread thread)
        {
            this.thread = thread;
            SmsItem.SmsRecord itemRecord = this.Record;
            SMSManager smsManager = thread.Owner;
            itemRecord.id = (smsManager.maxId = smsManager.maxId + 1);
            this.Record.threadid = thread.Id;
        }

        internal SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType)
            : this(thread)
        {
            this.Record.number = toNumber;
            this.Record.content = content;
            this.Record.smstype = smsType;
        }

        /// <summary>
        /// Builds an item from a device node. When the node id is above maxId, maxId jumps to that
        /// id plus 1000; for example, node id 5 with maxId 0 sets maxId to 1005, so the next local
        /// item gets 1006.
        /// </summary>
        internal SmsItem(SmsThread thread, SmsResponse.SmsNode node)
        {
            this.thread = thread;
            attachments = new AttachmentList(this);
            this.Record.FromNode(node, this);
            if (node.id > thread.Owner.maxId)
            {
                thread.Owner.maxId = node.id + 1000;
            }
        }

        #endregion


        #region ISmsItem Members

        public SmsThread Thread
        {
            get { return thread; }
        }



        public int Id
        {
            get { return Record.id; }
            internal set
            {
                Record.id = value;
            }
        }

        public string Number
        {
            get { return Record.number; }
            set { Record.number = value; }
        }

        public string Subject
        {
            get { return Record.subject; }
            set { Record.subject = value; }
        }

        public string Body
        {
            get { return Record.content; }
            set { Record.content = value; }
        }

        public SmsType SmsType
        {
            get { return Record.smstype; }
            set { Record.smstype = value; }
        }

        public DateTime Time
        {
            get { return Record.time; }
            set { Record.time = value; }
        }

        public SmsSendState SendState
        {
            get { return Record.sendstate; }
            set { Record.sendstate = value; }
        }

        public string ContactId
        {
            get { return Record.contactid; }
            set { Record.contactid = value; }
        }

        /// <summary>
        /// Taken from the current thread rather than the record, so it follows moves made by
        /// OnReceiveSms, and it is 0 when there is no thread.
        /// </summary>
        public int ThreadId
        {
            get 
            {
                if (Thread != null)
                {
                    return Thread.Id;
                }
                return 0;
            }
        }

        public bool Locked
        {
            get { return Record.locked; }
            set { Record.locked = value; }
        }

        public bool Read
        {
            get { return Record.read; }
            set { Record.read = value; }
        }

        /// <summary>
        /// Created on first read, so callers never see null.
        /// </summary>
        public AttachmentList Attachments
        {
            get 
            {
                if (attachments == null)
                {
                    attachments = new AttachmentList(this);
                }
                return attachments; 
            }
        }

        IAttachmentList ISmsItem.Attachments
        {
            get { return Attachments; }
        }
        #endregion
    }
}
