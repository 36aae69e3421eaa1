/*
 * Saves edited SMS threads and messages to the device in one batch IQ set packet, then copies the
 * ids the device returns back onto the local items. OnWork walks the given query tasks and keeps
 * the thread or sms node of each DataItemIQQueryTask's query. It also indexes the matching
 * SmsThread or SmsItem by its current Id. All nodes go out as one SmsBatchUpdateQuery with
 * MediaAction.batch, and OnWork waits for the reply. OnSaveSmses then uses the dictionaries OnWork
 * filled to match each returned oldid to its item, set the new id, update attachment ids and
 * accept changes.
 */
namespace ZALRELIN.Device.Android
{
    using System.Collections.Generic;
    using ZALRELIN.Device.Android.Protocols;
    using ZALRELIN.Device.Android.Protocols.Packets;

    internal class SaveSmsTask : AsyncTask
    {
        /// <summary>
        /// Only DataItemIQQueryTask entries whose DataItem is an SmsThread or SmsItem contribute;
        /// any other task is skipped.
        /// </summary>
        private IQQueryTask[] tasks;
        private SMSManager smsManager;
        /// <summary>
        /// Keyed by each item's Id before saving, which the reply reports back as oldid; if two
        /// items share an Id only the later one is kept here, though both nodes are sent.
        /// </summary>
        private Dictionary<int, SmsThread> threadDict;
        private Dictionary<int, SmsItem> smsDict;

        public SaveSmsTask(SMSManager smsManager, IQQueryTask[] tasks, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.smsManager = smsManager;
            this.tasks = tasks;
        }

        protected override bool OnWork(object workUserState)
        {
            // Rebuilt on every run so the callback only matches items from this batch.
            this.threadDict = new Dictionary<int, SmsThread>();
            this.smsDict = new Dictionary<int, SmsItem>();
            List<DataSubNode> list = new List<DataSubNode>();
            foreach (IQQueryTask task in this.tasks)
            {
                DataItemIQQueryTask task2 = task as DataItemIQQueryTask;
                if (task2 != null)
                {
                    SmsThread dataItem = task2.DataItem as SmsThread;
                    if (dataItem != null)
                    {
                        this.threadDict[dataItem.Id] = dataItem;
                        // The cast assumes a thread item's query is an SmsThreadUpdateQuery; any
                        // other query type throws InvalidCastException here.
                        list.Add(((SmsThreadUpdateQuery)task2.Query.Query).thread);
                    }
                    else
                    {
                        SmsItem item2 = task2.DataItem as SmsItem;
                        if (item2 != null)
                        {
                            this.smsDict[item2.Id] = item2;
                            list.Add(((SmsUpdateQuery)task2.Query.Query).sms);
                        }
                    }
                }
            }
            // With no tasks, or none that carry a thread or message, nothing is sent and the task
            // reports success.
            if (this.tasks.Length > 0)
            {
                int count = list.Count;
                if (count > 0)
                {
                    Session session = this.smsManager.Device.Session;
                    IQPacket packet = new IQPacket(IQPacketType.set, new SmsBatchUpdateQuery(MediaAction.batch, list.ToArray()));
                    IIQAsyncResult result = session.SendIQPacket(packet, new IQResponseEventHandler(this.OnSaveSmses), null);
                    // The result of waiting on the IQ reply becomes the task's result; OnSaveSmses
                    // runs as that reply's handler.
                    return base.WaitTaskDone(result);
                }
            }
            return true;
        }

        private void OnSaveSmses(object sender, IQResponseEventArgs e)
        {
            // Only a normal response updates items; error, timeout and cancelled replies leave
            // every local id as it was.
            if (e.State == IQResponseType.response)
            {
                SmsBatchResponse response = e.GetResponse<SmsBatchResponse>();
                if (response.thread != null)
                {
                    foreach (SmsThreadResponse.SmsThreadNode node in response.thread)
                    {
                        SmsThread thread;
                        // Returned ids with no matching oldid in this batch are ignored.
                        if (this.threadDict.TryGetValue(node.oldid, out thread))
                        {
                            thread.Id = node.id;
                            thread.AcceptChanges();
                        }
                    }
                }
                if (response.sms != null)
                {
                    foreach (SmsResponse.SmsNode node2 in response.sms)
                    {
                        SmsItem item;
                        if (this.smsDict.TryGetValue(node2.oldid, out item))
                        {
                            item.Id = node2.id;
                            if (((node2.parts != null) && (node2.parts.Length > 0)) && (item.Attachments != null))
                            {
                                // Attachment ids are copied by position only when the reply has
                                // exactly one more part than the item has attachments; e.g. with 2
                                // attachments and 3 parts, parts 0 and 1 set attachments 0 and 1,
                                // and part 2 maps to none.
                                if (item.Attachments.Count == (node2.parts.Length - 1))
                                {
                                    for (int i = 0; i < node2.parts.Length; i++)
                                    {
                                        if (i < item.Attachments.Count)
                                        {
                                            Attachment attachment = (Attachment)item.Attachments[i];
                                            attachment.Id = node2.parts[i].id;
                                            attachment.AcceptChanges();
                                        }
                                    }
                                }
                            }
                            // The message is accepted even when the part count does not match, and
                            // in that case its attachments keep their old ids.
                            item.AcceptChanges();
                        }
                    }
                }
            }
        }
    }
}
