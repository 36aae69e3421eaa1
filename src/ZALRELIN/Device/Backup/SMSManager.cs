/*
 * Gives access to the SMS threads of a backup device through a single SmsThreadList, which it
 * creates and owns. PrepareSave decides whether threads must be loaded before a save or simply
 * cleared. SMSCount totals the messages over the threads currently in memory. Sending is not
 * supported, and the all-messages list is not provided.
 */
using System;

namespace ZALRELIN.Device.Backup
{
    using Serialization;
    
    internal class SMSManager : ISmsManager, IMobilePrepareSaveSync
    {
        #region	Field
        private BackupDevice device;
        /// <summary>
        /// Fixed flags returned by Capacitabilities. They are cast from a number rather than
        /// combined from named values.
        /// </summary>
        private const SmsCapacitabilities capacitities = (SmsCapacitabilities)26;

        private SmsThreadList threads;
        #endregion

        #region Constructor
        public SMSManager(BackupDevice device)
        {
            this.device = device;
            this.threads = new SmsThreadList(this);
        }
        #endregion

        #region	Methods
        internal void Reset()
        {
            this.threads.Reset();
        }

        /// <summary>
        /// Every call throws, so task is never assigned and no item is returned.
        /// </summary>
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Raises SmsNotification only when there are subscribers.
        /// </summary>
        internal void OnSmsNotification(SmsNotificationEventArgs e)
        {
            if (this.SmsNotification != null)
            {
                this.SmsNotification(this, e);
            }
        }
        #endregion
        
        #region IListSync Members
        /// <summary>
        /// Clears only the in-memory list; nothing is written to the message file here. The
        /// returned DummyAsyncTask carries the callback and user state in place of real
        /// asynchronous work.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            this.threads.ListClear();
            return new DummyAsyncTask(true, completed, userState);
        }

        /// <summary>
        /// Adding and modifying need the threads loaded, and load them only if they are not loaded
        /// yet. Deleting clears everything. Any other purpose throws.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
                case PurposeOfPrepareSave.Add:
                case PurposeOfPrepareSave.Modify:
                    if (this.threads.SyncState == SyncState.Loaded)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    // Once threads are marked Loaded, later Add or Modify purposes return at once
                    // without reloading.
                    return this.threads.Load(completed, userState);
                case PurposeOfPrepareSave.Delete:
                    return this.ClearAll(completed, userState);
            }
        }
        #endregion

        #region ISmsManager Members
        /// <summary>
        /// Recomputed on each read by summing every thread's items: threads of 3 and 5 messages
        /// give 8. Only threads currently in memory are counted.
        /// </summary>
        public int SMSCount
        {
            get
            {
                int smsCount = 0;
                foreach (SmsThread item in this.threads)
                {
                    smsCount += item.Items.Count;
                }
                return smsCount;
            }
        }

        public BackupDevice Device
        {
            get { return this.device; }
        }
        ISmsThreadList ISmsManager.Threads
        {
            get { return this.threads; }
        }
        public SmsThreadList Threads
        {
            get { return this.threads; }
        }
        ISmsItemList ISmsManager.AllSms
        {
            // Always null, so callers of ISmsManager.AllSms must handle a missing list.
            get { return null; }
        }
        public SmsCapacitabilities Capacitabilities
        {
            get { return capacitities; }
        }
        #endregion

        #region Event Members
        public event SmsNotificationEventHandler SmsNotification;
        #endregion

    }
}
