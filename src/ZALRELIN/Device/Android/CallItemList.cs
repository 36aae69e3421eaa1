/*
 * Keeps the device's call log as a list of CallItem and syncs it in both directions. Load asks
 * CallLogOperator for the call log, and OnLoadCalllogs replaces the list contents with the reply.
 * Save gathers the save task of every changed item into one MultiIQQueryTask. syncState moves from
 * Syncing to Synchronized or SyncExceptionError on a load, and from SaveSyncing to Synchronized
 * when a save succeeds.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android {
    internal class CallItemList : DataItemList<CallItem, ICallItem>, ICallItemList, IMobileListSync {
        private CallManager owner;

        private SyncState syncState;

        public CallItemList(CallManager owner) {
            this.owner = owner;
        }

        /// <summary>
        /// Drops the items without touching the device. Setting Unsync makes
        /// CallManager.PrepareSave reload the list the next time it is asked to load.
        /// </summary>
        internal void Reset() {
            this.syncState = SyncState.Unsync;
            this.ListClear();
        }

        #region IMobileListSync 成员


        public IAsyncTask Load(SyncCompletedHandler callback, object userState) {
            this.syncState = SyncState.Syncing;
            return CallLogOperator.LoadCallLogs(owner.Session, OnLoadCalllogs, callback, userState);

        }

        /// <summary>
        /// The list is cleared only on a successful response, so a failed load keeps the previous
        /// items. AcceptChanges runs after ListAdd so each loaded item starts out matching the
        /// device.
        /// </summary>
        private void OnLoadCalllogs(object sender, IQResponseEventArgs e) {
            if (e.State == IQResponseType.response) {
                this.ListClear();
                CallLogResponse res = e.GetResponse<CallLogResponse>();
                if (res.items != null) {
                    foreach (CallLogNode node in res.items) {
                        CallItem item = new CallItem(owner, node);
                        this.ListAdd(item);
                        item.AcceptChanges();
                    }
                }
                this.syncState = SyncState.Synchronized;
            } else {
                this.syncState = SyncState.SyncExceptionError;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState) {
            return this.Save(callback, null, userState);
        }

        /// <summary>
        /// Each item builds its own task from its state. The combined task reports to allCompleted,
        /// and each item reports to callback. If the save fails, syncState stays SaveSyncing,
        /// because OnSaveItems handles only success.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState) {
            this.syncState = SyncState.SaveSyncing;
            MultiIQQueryTask tasks = new MultiIQQueryTask(
                this.owner.Session, OnSaveItems, allCompleted, userState);
            foreach (CallItem item in this.GetChanges()) {
                tasks.Add(item.GetSaveTask(callback, userState));
            }
            tasks.Start();
            return tasks;
        }

        private void OnSaveItems(object sender, SyncCompletedEventArgs e) {
            if (e.Result == SyncResult.Success) {
                this.syncState = SyncState.Synchronized;
            }
        }

        public MobileSyncMethods SupportSyncMethods {
            get {
                return MobileSyncMethods.PassiveReadWrite;
            }
        }

        public SyncState SyncState {
            get {
                return syncState;
            }
            internal set {
                syncState = value;
            }
        }

        public MobileSyncSupports SyncSupports {
            get {
                return MobileSyncSupports.ReadWrite;
            }
        }
        #endregion

        /// <summary>
        /// Creates the item with a random id through CallItem's local constructor and adds it with
        /// Add. Loading uses ListAdd instead.
        /// </summary>
        public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype) {
            CallItem item = new CallItem(this.owner, number, time, duration, calltype);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Linear search that returns the first item with a matching id, or null if there is none.
        /// </summary>
        public CallItem Find(int id) {
            foreach (CallItem item in this) {
                if (item.Id == id) {
                    return item;
                }
            }
            return null;
        }

        #region ICallItemList 成员

        ICallItem ICallItemList.Find(int id) {
            return this.Find(id);
        }
        #endregion

        #region ICallItemList 成员

        void ICallItemList.Clear() {
            this.Clear();
        }

        bool ICallItemList.Remove(ICallItem value) {
            return this.Remove(value);
        }

        void ICallItemList.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        ICallItem ICallItemList.this[int index] {
            get { return this[index]; }
        }
        #endregion

        /// <summary>
        /// Explicit interface members forward to the base list's own members.
        /// </summary>
        int IMobileReadSync.SyncVersion {
            get { return this.SyncVersion; }
        }
    }
}
