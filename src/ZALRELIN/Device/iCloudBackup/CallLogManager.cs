namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Calls of an iCloud backup: the download brings no call history, so the log is empty; hang-up,
    /// clear-all and prepare-save do nothing and return null, as for an iTunes backup.
    /// </summary>
    class CallLogManager : ICallManager, IMobilePrepareSaveSync
    {
        private iCloudBackupDevice device;
        private CallItemList callList;

        public CallLogManager(iCloudBackupDevice device)
        {
            this.device = device;
            this.callList = new CallItemList();
        }

        public ICallItemList CallLog
        {
            get { return this.callList; }
        }

        public iCloudBackupDevice Device
        {
            get { return this.device; }
        }

        public IAsyncTask Hangup(SyncCompletedHandler completed)
        {
            return null;
        }

        public event CallInEventHandler CallInNotification
        {
            add { }
            remove { }
        }

        public CallCapacitabilities Capacitabilities
        {
            get { return CallCapacitabilities.None; }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
    }
}
