/*
 * Stands in for the message side of an iCloud backup device: it keeps the device and an empty
 * thread list, reports no capabilities and a zero count, and answers the send, clear and prepare
 * requests without doing any work.
 */
namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Messages of an iCloud backup: the download brings no message database, so there are no
    /// threads; nothing is sent or saved.
    /// </summary>
    internal class SMSManager : ISmsManager, IMobilePrepareSaveSync
    {
        private iCloudBackupDevice device;
        private SmsThreadList threads;

        public SMSManager(iCloudBackupDevice device)
        {
            this.device = device;
            // The thread list is created once here, and Threads always returns this same instance.
            threads = new SmsThreadList();
        }

        public iCloudBackupDevice Device
        {
            get { return device; }
        }

        public ISmsThreadList Threads
        {
            get { return threads; }
        }

        public ISmsItemList AllSms
        {
            // AllSms is null rather than an empty list, so callers must check it before
            // enumerating.
            get { return null; }
        }

        public SmsCapacitabilities Capacitabilities
        {
            get { return SmsCapacitabilities.None; }
        }

        public int SMSCount
        {
            get { return 0; }
        }

        public event SmsNotificationEventHandler SmsNotification
        {
            // Handlers are dropped on add, so subscribers never receive a notification.
            add { }
            remove { }
        }

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            // Both the out task and the returned item are null, and the completed handler is never
            // called.
            task = null;
            return null;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            // The dummy task is built with false plus the caller's handler and state; PrepareSave
            // does the same.
            return new DummyAsyncTask(false, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }
    }
}
