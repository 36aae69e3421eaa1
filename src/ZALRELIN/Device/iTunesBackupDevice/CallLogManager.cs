/*
 * Owns the call list of one backup device and gives that list access to the device. The list reads
 * the device's music-mode setting and backup folder through Device. The other call operations
 * report no capability, ignore incoming-call subscriptions or return no task.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// Read-only call manager for a backup: hang-up, clear-all and prepare-save do nothing and
    /// return null.
    /// </summary>
    class CallLogManager : ICallManager, IMobilePrepareSaveSync
    {
        /// <summary>
        /// Set once by the constructor; CallItemList reads IsMusicMode and BackupDiretoryInfo
        /// through it.
        /// </summary>
        private iTunesBackupDevice device;
        private CallItemList callList;

        public CallLogManager(iTunesBackupDevice device)
        {
            this.device = device;
            // The list is created with this manager as owner, so the list and every entry it loads
            // reach the device through here.
            this.callList = new CallItemList(this);
        }

        #region ICallManager 成员

        public ICallItemList CallLog
        {
            get { return this.callList; }
        }

        public iTunesBackupDevice Device
        {
            get { return this.device; }
        }

        public IAsyncTask Hangup(SyncCompletedHandler completed)
        {
            return null;
        }

        public event CallInEventHandler CallInNotification
        {
            // Calls never come in from a backup, so subscriptions are ignored.
            add { }
            remove { } 
        }

        /// <summary>
        /// No call features are offered, since a backup has no live line.
        /// </summary>
        public CallCapacitabilities Capacitabilities
        {
            get { return CallCapacitabilities.None; }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        #endregion

        #region IMobilePrepareSaveSync 成员

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion
    }
}
