/*
 * Coordinates a device's contact accounts, groups, contacts and property labels. Load sends the
 * account, group and contact queries as one MultiIQQueryTask, each reply is handled by the
 * matching list, and the combined result sets the manager's own syncState. ClearAll re-reads the
 * accounts and removes all contacts and groups on the device. EnsureLoad waits on a load already
 * in progress or starts a new one, and Reset empties every list locally and marks it Unsync.
 */
using System;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android {
    internal class ContactManager : IContactManager, IMobilePageReadSync, IMobileReadSync, IMobilePrepareSaveSync {

        private AndroidDevice device;

        private ContactList contacts;
        private ContactGroupList groups;
        private ContactAccountList accounts;
        private ContactPropertyLabelList labels;

        private SyncState syncState;

        private IAsyncTask loadTask;

        /// <summary>
        /// Groups and contacts receive the manager because ContactList looks up groups through
        /// owner.Groups while loading.
        /// </summary>
        public ContactManager(AndroidDevice device) {
            this.device = device;
            this.accounts = new ContactAccountList(device);
            this.groups = new ContactGroupList(this);
            this.contacts = new ContactList(this, device);
            this.labels = new ContactPropertyLabelList();
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
            return Load(100, null, completed, userState);
        }

        /// <summary>
        /// Only the contact query is given pageCompleted, because only the contact handler fills
        /// PageItems. The account and group replies go to their own lists' handlers.
        /// </summary>
        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState) {
            MultiIQQueryTask multi = new MultiIQQueryTask(
                device.Session,
                OnLoadContacts, completed, userState);

            multi.Add(new IQPacket(IQPacketType.get,
                new IQQuery("account")),
                accounts.OnLoadAccounts,
                userState, 3);

            multi.Add(new IQPacket(IQPacketType.get,
                new IQQuery("contactgroup")),
                groups.OnLoadGroups,
                userState, 9);

            multi.Add(new IQPacket(IQPacketType.get,
                new ContactQuery(MediaAction.sync, pageSize)),
                contacts.OnLoadContacts,
                pageCompleted, userState, 100);

            // The state and loadTask are set before Start, so an EnsureLoad call during the load
            // finds the running task.
            this.syncState = SyncState.Syncing;
            loadTask = multi;
            multi.Start();

            return multi;
        }

        /// <summary>
        /// If a load is running and its wait returns true, that result is returned. Otherwise, any
        /// state other than Synchronized triggers a fresh load that is waited on. For example,
        /// Unsync skips the wait and reloads, while Syncing whose wait returns false falls through
        /// to a new load.
        /// </summary>
        public bool EnsureLoad() {
            bool b = false;
            IAsyncTask task = this.loadTask;
            if (this.syncState == SyncState.Syncing) {
                if (task != null) {
                    b = task.WaitDone();
                    if (b)
                        return b;
                }
            }

            if (this.syncState != SyncState.Synchronized) {
                return Load(null, null).WaitDone();
            }
            return true;
        }

        /// <summary>
        /// Clears local data and states only. It does not touch loadTask or send anything to the
        /// device.
        /// </summary>
        internal void Reset() {
            this.syncState = SyncState.Unsync;

            this.contacts.SyncState = SyncState.Unsync;
            this.accounts.SyncState = SyncState.Unsync;
            this.groups.SyncState = SyncState.Unsync;

            this.accounts.Clear();
            this.groups.ListClear();
            this.contacts.ListClear();
        }

        /// <summary>
        /// Clears loadTask whatever the result, so a later EnsureLoad will not wait on a finished
        /// task.
        /// </summary>
        private void OnLoadContacts(object sender, SyncCompletedEventArgs args) {
            this.loadTask = null;
            if (args.Result == SyncResult.Success) {
                this.syncState = SyncState.Synchronized;
            } else {
                this.syncState = SyncState.SyncExceptionError;
            }
        }

        /// <summary>
        /// The account query is a get that refreshes the account list, while contacts and groups
        /// are removed with set queries. Each list's own state is updated in OnClearContacts and
        /// OnClearGroups.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState) {
            MultiIQQueryTask multi = new MultiIQQueryTask(Session, this.OnClearAll, completed, userState);
            multi.Add(new IQPacket(IQPacketType.get,
                new IQQuery("account")),
                accounts.OnLoadAccounts,
                userState);

            multi.Add(new IQPacket(IQPacketType.set,
                new MediaIQQuery("contact", MediaAction.remove)),
                this.OnClearContacts, userState);

            multi.Add(new IQPacket(IQPacketType.set,
                new MediaIQQuery("contactgroup", MediaAction.remove)),
                this.OnClearGroups, userState);

            multi.Start();
            return multi;
        }

        private void OnClearAll(object sender, SyncCompletedEventArgs e) {
            if (e.Result == SyncResult.Success) {
                this.syncState = SyncState.Synchronized;
            } else {
                this.syncState = SyncState.SyncExceptionError;
            }
        }

        #region IMobilePrepareSaveSync 成员

        /// <summary>
        /// Save needs no preparation. Load runs only when the manager is not already Synchronized.
        /// ClearAll empties the device. Any other purpose throws.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
            switch (purpose) {
                case PurposeOfPrepareSave.Save:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.Load:
                    if (this.SyncState == SyncState.Synchronized) {
                        return new DummyAsyncTask(true, completed, userState);
                    } else
                        return Load(completed, userState);
                case PurposeOfPrepareSave.ClearAll:
                    return this.ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        #endregion

        /// <summary>
        /// On an error the local contacts are kept, and only their state is marked as failed.
        /// </summary>
        private void OnClearContacts(object sender, IQResponseEventArgs e) {
            if (e.State == IQResponseType.response) {
                this.contacts.ListClear();
                this.contacts.SyncState = SyncState.Synchronized;
            } else {
                this.contacts.SyncState = SyncState.SyncExceptionError;
                return;
            }
        }

        private void OnClearGroups(object sender, IQResponseEventArgs e) {
            if (e.State == IQResponseType.response) {
                this.groups.ListClear();
                this.groups.SyncState = SyncState.Synchronized;
            } else {
                this.groups.SyncState = SyncState.SyncExceptionError;
                return;
            }
        }



        public AndroidDevice Device {
            get { return this.device; }
        }

        public Session Session {
            get {
                return device.Session;
            }
        }

        public SyncState SyncState {
            get { return this.syncState; }
        }

        /// <summary>
        /// The sum of the three lists' versions, so a new version in any of them changes this
        /// value.
        /// </summary>
        public int SyncVersion {
            get { return this.accounts.SyncVersion + this.groups.SyncVersion + this.contacts.SyncVersion; }
        }

        public MobileSyncSupports SyncSupports {
            get { return MobileSyncSupports.ReadWrite; }
        }

        /// <summary>
        /// Fixed capability flags. Groups are not among the listed capabilities.
        /// </summary>
        public ContactCapacitabilities Capacitabibities {
            get {
                return ContactCapacitabilities.GetList
                    | ContactCapacitabilities.DeleteContact
                    | ContactCapacitabilities.AddContact
                    | ContactCapacitabilities.AddNormalProperty
                    | ContactCapacitabilities.DeleteNormalProperty
                    | ContactCapacitabilities.UpdateNormalProperty;
            }
        }

        /// <summary>
        /// Each explicit interface property returns the same instance as its public counterpart.
        /// </summary>
        IContactAccountList IContactManager.Accounts {
            get { return this.accounts; }
        }

        public ContactAccountList Accounts {
            get { return this.accounts; }
        }

        public ContactGroupList Groups {
            get { return this.groups; }
        }

        IContactGroupList IContactManager.Groups {
            get { return this.groups; }
        }

        public ContactList Contacts {
            get { return this.contacts; }
        }

        IContactList IContactManager.Contacts {
            get { return this.contacts; }
        }

        public ContactPropertyLabelList Labels {
            get { return this.labels; }
        }

        IContactPropertyLabelList IContactManager.Labels {
            get { return this.labels; }
        }

    }
}
