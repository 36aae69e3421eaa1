/*
 * Adds saving and preparing to ReadSync. Save and SyncSave wrap the subclass's OnSave in an
 * AsyncTask. PrepareSave picks what must happen before a save, ranging from nothing to a full Load
 * or a ClearAll. SaveWork leaves syncState and syncVersion alone; only loading and a successful
 * clear change the state.
 */
using System;
using ZALRELIN.Device.Backup.Core;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 同步的读写基类
    /// </summary>
    abstract class ReadWriteSync : ReadSync, IMobileWriteSync
    {
        // 保存调用，在线程内执行，不要直接调用，应当先检查。
        protected abstract bool OnSave(AsyncTask task, object userState);

        protected ReadWriteSync()
        {
        }

        public bool SyncSave()
        {
            AsyncTask task = this.GetSaveTask(null, null, null);
            // As in SyncLoad, the result is read from the task once Start(true) has returned.
            bool success = task.Start(true);
            return task.IsSuccessCompleted; 
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = GetSaveTask(allCompleted, itemCompleted, userState);
            bool success = task.Start();
            return task;
        }
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return this.Save(callback, null, userState);
        }
        //这两个函数可能在不同的线程执行

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            // The item handler goes into the task alongside the overall handler; SaveWork itself
            // only calls OnSave.
            AsyncTask task = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
            return task;

        }

        private bool SaveWork(AsyncTask task, object userState)
        {
            bool success = OnSave(task, userState);
            return success;
        }

        #region IMobilePrepareSaveSync 成员

        /// <summary>
        /// Builds the clear task and starts it.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(this.ClearWork, null, completed, userState);
            task.Start();
            return task;
        }

        private bool ClearWork(AsyncTask task, object userState)
        {
            // A successful clear counts as Fetched, so a later Merge preparation will not reload.
            // A failed clear leaves the state as it was, and syncVersion is not changed either
            // way.
            bool success = this.OnClear(task, userState);
            if (success)
            {
                this.syncState = SyncState.Fetched;
            }
            return success; 
        }

        /// <summary>
        /// The default clears nothing and reports success.
        /// </summary>
        protected virtual bool OnClear(AsyncTask task, object userState)
        {
            return true;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                // None needs no work, so a task already finished with success is returned.
                case PurposeOfPrepareSave.None:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.Merge:
                    // Merge needs the current data in memory first, so it loads unless a load or a
                    // clear has already succeeded.
                    if (this.SyncState == SyncState.Fetched)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return this.Load(completed, userState);
                    }
                case PurposeOfPrepareSave.ClearAndAdd:
                    return this.ClearAll(completed, userState);
                default:
                    // Any other value, such as a cast integer, throws with the parameter name
                    // Purpose.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        #endregion

        public override MobileSyncSupports SyncSupports
        {
            get
            {
                // Adds Save to whatever the base reports, which here is Load.
                return base.SyncSupports | MobileSyncSupports.Save;
            }
        }

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Batch;
            }
        }

    }
}
