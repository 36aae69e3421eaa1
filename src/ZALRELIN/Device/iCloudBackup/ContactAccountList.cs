/*
 * Holds the contact accounts of an iCloud backup device as a plain list whose own Add methods
 * refuse to create entries. Load reads nothing: it marks the list synced, raises a version counter
 * and returns a task that is already finished, so SyncVersion shows how many loads have run.
 * Lookup is a case-insensitive scan by account name, and code inside the assembly can also set the
 * sync state directly.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    class ContactAccountList : List<IContactAccount>, IContactAccountList
    {
        iCloudBackupDevice device;
        /// <summary>
        /// Starts as NotSynced and changes only through Load or SetSyncState.
        /// </summary>
        SyncState syncState = SyncState.NotSynced;
        /// <summary>
        /// Counts calls to Load, starting at zero, so the first load reports version 1.
        /// </summary>
        int syncVersion = 0;

        internal ContactAccountList(iCloudBackupDevice device)
        {
            this.device = device;
        }


        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            syncState = SyncState.Synced;
            // Raised on every call even though the list contents are not touched, so two loads
            // give version 2.
            syncVersion++;

            return new DummyAsyncTask(true, callback, userState);
        }

        #region IContactAccountList Members


        public IContactAccount Add()
        {
            throw new NotSupportedException();
        }

        public IContactAccount Add(string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the first account whose Name equals accountName ignoring case, or null when
        /// nothing matches or the list is empty.
        /// </summary>
        public IContactAccount Find(string accountName)
        {
            foreach(IContactAccount account in this)
            {
                if(string.Compare(account.Name, accountName, true) == 0)
                {
                    return account;
                }
            }
            return null;
        }
        #endregion

        #region IMobileSync Members

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Copy | MobileSyncMethods.TwoWay;
            }
        }

        public SyncState SyncState
        {
            get
            {
                return syncState;
            }
        }

        internal void SetSyncState(SyncState state)
        {
            this.syncState = state;
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Mobile;
            }
        }

        #endregion

        #region IContactAccountList Members


        void IContactAccountList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        IContactAccount IContactAccountList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
}
