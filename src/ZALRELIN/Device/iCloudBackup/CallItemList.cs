/*
 * Serves an empty, read-only call log: Load only marks the list loaded and bumps its version, both
 * saves hand back a task built with false, and adding always throws.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The call log of an iCloud backup, which holds none: a load finds nothing and succeeds, and
    /// calls can't be added.
    /// </summary>
    class CallItemList : List<ICallItem>, ICallItemList
    {
        /// <summary>
        /// Stays None until the first Load.
        /// </summary>
        SyncState syncState = SyncState.None;
        int syncVersion = 0;

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Loaded;
            // Rises on every Load even though the contents never change, so two loads report
            // version 2.
            syncVersion++;
            return new DummyAsyncTask(true, completed, userState);
        }

        public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            throw new NotSupportedException();
        }

        public ICallItem Find(int id)
        {
            // A lambda can't convert to int, so this calls List<T>.Find(Predicate) rather than
            // recursing into this method; the first match wins and a miss gives null.
            return this.Find(item => item.Id == id);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return new DummyAsyncTask(false, allCompleted, userState);
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        /// <summary>
        /// Read is the only support reported, which fits the throwing Add.
        /// </summary>
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }
    }
}
