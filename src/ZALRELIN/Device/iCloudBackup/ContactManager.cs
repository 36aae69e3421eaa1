/*
 * Holds the four lists of a backup's address book, which are created once in the constructor and
 * handed out through properties, along with the load state. The contact and group lists receive
 * this manager and share lastDownLoadTime through it for their 500 ms read throttle.
 */
namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The address book of an iCloud backup. The download brings none, so its lists stay empty: a
    /// load finds nothing and succeeds, and nothing is saved or cleared.
    /// </summary>
    internal class ContactManager : IContactManager, IMobileReadSync, IMobilePrepareSaveSync
    {
        ContactList contacts;
        ContactGroupList groups;
        ContactAccountList accounts;
        ContactPropertyLabelList labels;
        SyncState syncState;
        int syncVersion;
        iCloudBackupDevice device;
        /// <summary>
        /// Environment.TickCount of the last load that either the contact list or the group list
        /// let through. It starts at 0.
        /// </summary>
        internal int lastDownLoadTime;

        public ContactManager(iCloudBackupDevice device)
        {
            // The device is set first because the group list's constructor reads it back through
            // the Device property.
            this.device = device;
            accounts = new ContactAccountList(device);
            groups = new ContactGroupList(this);
            contacts = new ContactList(this, device);
            labels = new ContactPropertyLabelList();
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Loaded;
            // Only the state and version change, and the lists stay as they are. Two calls leave
            // SyncVersion at 2.
            syncVersion++;
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        public iCloudBackupDevice Device
        {
            get { return this.device; }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            // Reports Read only, while the contact and group lists report Mobile | UserLibrary.
            get { return MobileSyncSupports.Read; }
        }

        public ContactCapacitabilities Capacitabibities
        {
            // No capability flags are set.
            get { return 0; }
        }

        public IContactList Contacts
        {
            get { return this.contacts; }
        }

        public IContactGroupList Groups
        {
            get { return this.groups; }
        }

        public IContactAccountList Accounts
        {
            get { return this.accounts; }
        }

        public IContactPropertyLabelList Labels
        {
            get { return this.labels; }
        }
    }
}
