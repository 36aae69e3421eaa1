/*
 * Holds a backup's message threads in a plain list that nothing in this class fills. Load only
 * marks the list loaded and bumps its version. Both Add overloads throw, and both Save overloads
 * return a dummy task built with false.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The message threads of an iCloud backup, which holds none: a load finds nothing and
    /// succeeds, and threads can't be added.
    /// </summary>
    class SmsThreadList : List<ISmsThread>, ISmsThreadList
    {
        /// <summary>
        /// SyncState and SyncVersion read these two fields, which change only in Load.
        /// </summary>
        SyncState syncState = SyncState.None;
        int syncVersion = 0;

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Loaded;
            // Each call adds one, so the first load reports version 1 and a second load reports 2,
            // even though the contents stay the same.
            syncVersion++;
            return new DummyAsyncTask(true, completed, userState);
        }

        public ISmsThread Add(int id)
        {
            throw new NotSupportedException();
        }

        public ISmsThread Add(int id, string[] numbers, DateTime lastTime)
        {
            throw new NotSupportedException();
        }

        public ISmsThread Find(int id)
        {
            // The lambda resolves to the base List Find(Predicate), which returns null when no
            // thread has the id.
            return this.Find(thread => thread.Id == id);
        }

        /// <summary>
        /// The thread with the same numbers in the same order; null if none.
        /// </summary>
        public ISmsThread Find(string[] numbers)
        {
            // Each array is joined with ';' before comparing, so {"1","2"} matches a thread with
            // {"1","2"} but not one with {"2","1"}.
            return this.Find(thread => thread.Numbers != null && numbers != null && string.Join(";", thread.Numbers) == string.Join(";", numbers));
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            // itemCompleted is ignored, and only allCompleted reaches the task.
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

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }
    }
}
