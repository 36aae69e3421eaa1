/*
 * Keeps the host-side view of an Android device's SMS data and drives SMS operations over the
 * device Session. Messages are held both in a per-conversation SmsThreadList and in one aggregate
 * list owned by sendingThread, which AllSms exposes and which incoming messages, counts and clears
 * update alongside the threads. Incoming SMS packets reach a dispatcher handler registered in the
 * constructor, update both lists and raise SmsNotification. Save tasks go through a Transaction:
 * inside one they are queued and run together as a single SaveSmsTask on commit, otherwise they
 * start at once. Reading the default SMS app blocks on a device query.
 */
using System;
using System.Linq;
using System.Xml;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    internal class SMSManager : ISmsManager, IDefaultSMSAppManager, IMediaCapacitability, IMobileTransaction, IMobilePrepareSaveSync
    {
        #region static objects & properties & methods

        /// <summary>
        /// Video extensions reported through IMediaCapacitability, matching the video EncodeParams
        /// below.
        /// </summary>
        private static string[] supportFileExtensions = new string[]{
            "mp4", "3gp", "m4v"
        };

        #endregion

        public SMSManager(AndroidDevice device)
        {
            this.device = device;
            // OnCommiting runs when the transaction commits and turns the queued tasks into one
            // save.
            this.transaction = new Transaction();
            this.transaction.Commiting += new AsyncTaskWorkCallback(this.OnCommiting);
            this.threads = new SmsThreadList(this);
            // Thread id 0 with empty fields is not a real conversation; its Items serve as the
            // list of all messages, sent and received.
            this.sendingThread = new SmsThread(this, 0, string.Empty, 0, string.Empty, string.Empty, DateTime.Now, true);
            // The key is an XPath-style match for message bodies whose ns attribute is sms; the
            // dispatcher routes those packets to OnReceiveSmsPacket.
            device.Session.PacketDispatcher.AddHandler(smsHandlerKey, new ReceivePacketHandler(this.OnReceiveSmsPacket));
        }

        /// <summary>
        /// Reset the sms manager
        /// </summary>
        internal void Reset()
        {
            // Clears both the threads and the aggregate list so the next load starts empty.
            threads.Reset();
            this.sendingThread.Items.ListClear();
        }

        /// <summary>
        /// An empty number or content returns null with a null task and sends nothing. Otherwise
        /// the item joins the aggregate list before sending and is returned at once, while the
        /// returned task carries the send to completion.
        /// </summary>
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            if (string.IsNullOrEmpty(toNumber) || string.IsNullOrEmpty(content))
            {
                task = null;
                return null;
            }

            SmsItem sms = sendingThread.Items.Add(smsType, toNumber, content);
            task = sms.Send(device.Session, completed);
            return sms;
        }

        /// <summary>
        /// Callback receive packet from device,update list and raise notification
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="packet"></param>
        private void OnReceiveSmsPacket(object sender, XmlElement packet)
        {
            if (packet == null)
            {
                return;
            }

            // Parses the body as ReceiveSmsMsgBody; packets whose body or sms part is missing are
            // ignored.
            var msg = new MsgResponsePacket(packet, typeof(ReceiveSmsMsgBody));

            ReceiveSmsMsgBody b = msg.Body as ReceiveSmsMsgBody;
            if (b != null && b.sms != null)
            {
                // Packets whose Id starts with PC are dropped before any list is touched.
                if (msg.Id.StartsWith("PC"))
                    return;

                // Always Incoming here, so every received message raises the unread count of its
                // thread and of the aggregate list.
                SmsDirection direction = SmsDirection.Incoming;

                SmsItem item = null;
                int threadid = b.sms.threadid;

                // update threads: if exist, update the thread info, or add the thread
                int contactid = b.sms.contactid;
                string displayName = b.sms.name;

                var thread = threads.Find(threadid);
                if (thread == null)
                {
                    // An unknown thread id creates the thread from this message, so its snippet
                    // and time start from it.
                    thread = threads.Add(threadid, b.sms.number, contactid, displayName, b.sms.content, AndroidUtils.UTCToDateTime(b.sms.time));
                }

                // update thread
                if (thread != null)
                {
                    // Separate SmsItem objects are built for the thread and for the aggregate
                    // list, each tied to its own owner.
                    item = new SmsItem(thread, b.sms);

                    thread.Items.Add(item);
                    // MessageCount is set from the item count rather than incremented, so it stays
                    // equal to the list size.
                    thread.MessageCount = thread.Items.Count;

                    thread.Snippet = item.Body;
                    thread.Time = item.Time;

                    if (direction == SmsDirection.Incoming)
                    {
                        thread.UnReadCount += 1;
                        thread.AllRead = false;
                    }

                    item.AcceptChanges();
                    thread.AcceptChanges();
                }

                // Falls back to the thread's name when the packet carries none; the name is used
                // only for the notification.
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = thread.DisplayName;
                }

                // update all sms items
                SmsItem smsItem = new SmsItem(sendingThread, b.sms);
                sendingThread.Items.Add(smsItem);
                sendingThread.MessageCount = sendingThread.Items.Count;

                sendingThread.Snippet = smsItem.Body;
                sendingThread.Time = smsItem.Time;

                if (direction == SmsDirection.Incoming)
                {
                    sendingThread.UnReadCount += 1;
                    sendingThread.AllRead = false;
                }

                // raise notification
                OnSmsNotification(new SmsNotificationEventArgs(thread, item, b.sms.number, displayName, b.sms.content, direction));
            }
        }

        /// <summary>
        /// raise notification event of sms
        /// </summary>
        /// <param name="e"></param>
        internal void OnSmsNotification(SmsNotificationEventArgs e)
        {
            // Statistics are marked dirty before handlers run; the handler is copied to a local so
            // an unsubscribe between the check and the call cannot leave it null.
            this.threads.MarkStatDirtied();
            SmsNotificationEventHandler handler = this.SmsNotification;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            // Asks the device to remove every SMS; local lists change only in OnClearAll once the
            // reply arrives.
            IQPacket iq = new IQPacket(IQPacketType.set, new MediaIQQuery("sms", MediaAction.remove));
            return Session.SendIQPacket(iq,
                this.OnClearAll, completed, userState);
        }

        private void OnClearAll(object sender, IQResponseEventArgs e)
        {
            // On success both lists are emptied and SyncCompleted is set, since the empty local
            // state now matches the device; any other reply sets SyncFailure and leaves the lists
            // as they were.
            if (e.State == IQResponseType.response)
            {//clear succe
                threads.ListClear();
                this.sendingThread.Items.ListClear();
                threads.MarkStatDirtied();

                threads.SyncState = SyncState.SyncCompleted;
            }
            else
            {//clear failed                
                threads.SyncState = SyncState.SyncFailure;
            }
        }

        #region IMobilePrepareSaveSync Members

        /// <summary>
        /// SaveNowVisible needs no device work and completes at once; SyncAll clears everything on
        /// the device first; unknown purposes throw.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.SaveNowVisible:
                    return new DummyAsyncTask(true, completed, userState);

                // Change loads from the device only when the threads are not already fully
                // synced.
                case PurposeOfPrepareSave.Change:
                    if (threads.SyncState == SyncState.SyncCompleted)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    return this.threads.Load(completed, userState);

                case PurposeOfPrepareSave.SyncAll:
                    return this.ClearAll(completed, userState);

                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }
        #endregion

        #region IDefaultSMSAppManager Members

        public bool SupportDefaultSmsApp
        {
            get
            {
                // Below KitKat the DefaultSmsApp getter and setter skip the device entirely.
                return device.DeviceInfo.AndroidVersionCode >= AndroidVersionCode.KitKat;
            }
        }

        /// <summary>
        /// The getter goes through DefaultSmsApp and so blocks on a device query.
        /// </summary>
        public bool IsDefaultSmsApp
        {
            get
            {
                return string.Equals(DefaultSmsApp, AndroidConfiger.ANDROID_PACKAGENAME, StringComparison.InvariantCultureIgnoreCase);
            }
            set
            {
                string smsApp;
                if (value)
                {
                    smsApp = AndroidConfiger.ANDROID_PACKAGENAME;
                }
                else
                {
                    // false writes back the other app last read by the DefaultSmsApp getter;
                    // with none read there is nothing to restore.
                    smsApp = this.saveSmsAppName;
                }

                if (!string.IsNullOrEmpty(smsApp))
                {
                    this.DefaultSmsApp = smsApp;
                }
            }
        }

        public string DefaultSmsApp
        {
            get
            {
                // Starting value is the cached other app, or this app's package; it is returned
                // unchanged when the device is not asked or does not answer.
                string smsApp = this.saveSmsAppName;
                if (string.IsNullOrEmpty(smsApp))
                {
                    smsApp = AndroidConfiger.ANDROID_PACKAGENAME;
                }

                // Blocks up to 20 s on the device. On timeout the request is cancelled and the
                // cached name (the last other app read), or this app's package if none, is returned.
                if (this.SupportDefaultSmsApp)
                {
                    // Runs when the reply arrives and overwrites the captured smsApp; only a
                    // package other than this app is cached, so setting IsDefaultSmsApp to false
                    // can hand the default back to it.
                    IQResponseEventHandler handler = delegate(object sender, IQResponseEventArgs e)
                    {
                        if (e.State == IQResponseType.response)
                        {
                            var response = e.GetResponse<InstallAppResponse>();
                            smsApp = response.item.packagename;
                            if (!string.Equals(smsApp, AndroidConfiger.ANDROID_PACKAGENAME, StringComparison.InvariantCultureIgnoreCase))
                            {
                                this.saveSmsAppName = smsApp;
                            }
                        }
                    };

                    var task = Session.SendIQPacket(new IQPacket(IQPacketType.get, new MediaIQQuery("installedappinfo", MediaAction.smsapp)), handler, this);
                    if (task != null)
                    {
                        if (!task.WaitDone(20 * 1000))
                        {
                            task.Cancel();
                        }
                    }
                }

                return smsApp;
            }
            set
            {
                // Sends with no response handler and no wait, so the change is not confirmed here;
                // below KitKat nothing is sent.
                if (this.SupportDefaultSmsApp)
                {
                    var task = Session.SendIQPacket(new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.smsapp, value)), (IQResponseEventHandler)null, null);
                }
            }
        }

        #endregion

        /// <summary>
        /// Sources in priority order: the aggregate list once fully synced, then the thread
        /// statistics once complete, else the sum of items loaded per thread, for example threads
        /// holding 3 and 5 items give 8.
        /// </summary>
        public int SMSCount
        {
            get
            {
                //sending state has priority
                if (sendingThread.Items.SyncState == SyncState.SyncCompleted)
                    return sendingThread.Items.Count;

                if (threads.StatState == SyncState.SyncCompleted)
                {
                    return threads.StatItem.Count;
                }
                int count = 0;
                foreach (SmsThread item in threads)
                {
                    count += item.Items.Count;
                }
                return count;
            }
        }

        public Session Session
        {
            get { return this.device.Session; }
        }

        private AndroidDevice device;
        public AndroidDevice Device
        {
            get { return device; }
        }

        ISmsThreadList ISmsManager.Threads
        {
            get { return this.threads; }
        }

        public SmsThreadList Threads
        {
            get { return this.threads; }
        }

        /// <summary>
        /// Both AllSms properties return the same aggregate list.
        /// </summary>
        ISmsItemList ISmsManager.AllSms
        {
            get
            {
                //sending state has priority
                return this.sendingThread.Items;
            }
        }

        public SmsItemList AllSms
        {
            get
            {
                //sending state has priority
                return this.sendingThread.Items;
            }
        }

        /// <summary>
        /// SMS reports Transactionable in addition to the three flags the media interface reports.
        /// </summary>
        public SmsCapacitabilities Capacitabilities
        {
            get
            {
                return SmsCapacitabilities.Asyncable | SmsCapacitabilities.Batchable | SmsCapacitabilities.Updatable | SmsCapacitabilities.Transactionable;
            }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        public IEncodeParams EncodeParams
        {
            get
            {
                // Built on every read from the device screen size, for video.
                return EPEncodeParams.Build(this.device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.Android);
            }
        }

        MediaCapacitability IMediaCapacitability.Capacitabilities
        {
            get
            {
                return MediaCapacitability.Asyncable | MediaCapacitability.Batchable | MediaCapacitability.Updatable;
            }
        }

        public event SmsNotificationEventHandler SmsNotification;

        #region IMobileTransaction Members

        public bool InTransaction
        {
            get
            {
                return this.transaction.InTransaction;
            }
        }

        public int BatchCount
        {
            get
            {
                return 10;
            }

        }

        /// <summary>
        /// Always returns true whatever Begin reports.
        /// </summary>
        public bool BeginTransaction()
        {
            int count = transaction.Begin();

            return true;
        }

        public void Rollback()
        {
            this.transaction.Rollback();
        }

        public IAsyncTask Commit(SyncCompletedHandler callback, object userState)
        {
            return this.transaction.Commit(callback, userState);
        }

        /// <summary>
        /// Inside a transaction the task is held for Commit; otherwise it starts immediately on the
        /// device session, so callers need not check InTransaction.
        /// </summary>
        internal void AddTaskDelayCommit(IQQueryTask task)
        {
            if (this.transaction.InTransaction)
            {
                this.transaction.AddTaskDelayCommit(task);
            }
            else
            {
                task.Start(this.device.Session);
            }

        }

        /// <summary>
        /// Commit callback: with no queued tasks it succeeds without doing any work.
        /// </summary>
        private bool OnCommiting(AsyncTask task, object userState)
        {
            if (this.transaction.CommitingTaskCount <= 0)
            {
                return true;
            }

            return this.DoCommit(task, null);
        }

        /// <summary>
        /// Runs all queued tasks as one SaveSmsTask inside the commit task and marks thread
        /// statistics dirty, because saves change the counts; with nothing queued it returns true.
        /// </summary>
        private bool DoCommit(AsyncTask task, object userState)
        {
            bool ret = true;
            var commitingTasks = this.transaction.GetCommitingTasks<IQQueryTask>();
            if (commitingTasks.Length > 0)
            {
                ret = task.ExecuteTask(new SaveSmsTask(this, commitingTasks, null, null));

                this.threads.MarkStatDirtied();
            }
            return ret;
        }

        #endregion

        private const SmsCapacitabilities capacitities = SmsCapacitabilities.Asyncable | SmsCapacitabilities.Batchable | SmsCapacitabilities.Updatable | SmsCapacitabilities.Transactionable;

        private SmsThreadList threads;
        /// <summary>
        /// Key used to register the SMS packet handler with the dispatcher.
        /// </summary>
        private const string smsHandlerKey = "/msg/body[@ns='sms']";

        /// <summary>
        /// Pseudo-thread whose Items hold every sent and received message.
        /// </summary>
        private SmsThread sendingThread;

        /// <summary>
        /// Last default SMS app read from the device that is not this app; restored when
        /// IsDefaultSmsApp is set to false.
        /// </summary>
        private string saveSmsAppName;

        private Transaction transaction;

        internal int maxId;
    }
}
