/*
 * Same read-only load flow as ReadSync, but built on a DataItemList, whose IncVersion supplies the
 * data version. Load sets Fetching and starts an AsyncTask whose work method, OnLoadWork, calls
 * OnLoad and records Fetched or Failed. IMobileReadSync.SyncVersion forwards to the list's own
 * SyncVersion.
 */
using System;
using ZALRELIN.Device.Backup.Core;

namespace ZALRELIN.Device.Backup
{
    abstract class ReadSyncDataItemList<T, TI> : DataItemList<T, TI>, IMobileReadSync where T : class, TI, IDataItem
    {
        protected SyncState syncState;  // 同步状态 :未同步、已成功同步、同步失败

        // 在工作线程内运行，如过耗时，会导致UI操作界面被卡住，应当异步执行。
        protected abstract bool OnLoad(AsyncTask task, object userState);

        protected ReadSyncDataItemList()
        {
        }

        // 这三个函数可能在不同的线程执行
        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            AsyncTask task = new AsyncTask(this.OnLoadWork, null, complted, userState);
            return task;
        }
        private bool OnLoadWork(AsyncTask task, object userState)
        {
            // The version is raised before OnLoad runs, so it changes on every attempt, including
            // ones that fail or throw.
            int version = this.IncVersion();
            bool success = false;
            try
            {
                success = this.OnLoad(task, userState);
            }
            catch (Exception)
            {
                // An exception marks the state Failed and is rethrown, so the result handling
                // below is skipped.
                this.syncState = SyncState.Failed;
                throw;
            }
            if (success == true)
            {
                this.syncState = SyncState.Fetched;
            }
            else
            {
                this.syncState = SyncState.Failed;
            }
            return success;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Fetching;

            AsyncTask task = GetLoadTask(callback, userState);
            bool success = task.Start();
            return task;
        }

        #region IMobileReadSync 成员

        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }
            // The public setter lets callers change the state without running a load, as
            // ReadWriteSyncItemList.Reset does through the field.
            set
            {
                this.syncState = value;
            }
        }

        public virtual MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Load;
            }
        }

        int IMobileReadSync.SyncVersion
        {
            get
            {
                return this.SyncVersion;
            }
        }

        #endregion
    }
}
