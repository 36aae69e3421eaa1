/*
 * Adds saving and clearing to ReadSync. Save and SyncSave run the subclass's OnSave in an
 * AsyncTask, and ClearAll runs OnClear and marks the object Loaded on success. PrepareSave picks a
 * preparation step by purpose: nothing for new-only saves, a load for modify mode unless already
 * loaded, or a clear for clear-and-new. SyncSupports reports both Read and Write.
 */
using System;

namespace ZALRELIN.Device.Backup
{
    internal abstract class ReadWriteSync : ReadSync,
        IMobileWriteSync
    {
        protected abstract bool OnSave(AsyncTask task, object userState);

        protected ReadWriteSync()
        {
        }

        #region IMobileWriteSync 成员

        /// <summary>
        /// 同步保存
        /// </summary>
        public bool SyncSave()
        {
            // Blocking counterpart of Save: it passes no callbacks, calls Start(true) and returns
            // the task's success flag.
            AsyncTask task = this.GetSaveTask(null, null, null);
            task.Start(true);
            return task.IsSuccessCompleted;
        }

        #endregion

        #region IMobileListSync 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = this.GetSaveTask(allCompleted, itemCompleted, userState);
            task.Start();
            return task;
        }

        #endregion


        #region IMobileWriteSync 成员

        /// <summary>
        /// The two-argument form passes no per-item callback.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return this.Save(callback, null, userState);
        }

        #endregion

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
            return task;
        }

        /// <summary>
        /// Saving leaves syncState and syncVersion unchanged; only loads and clears touch them.
        /// </summary>
        private bool SaveWork(AsyncTask task, object userState)
        {
            return this.OnSave(task, userState);
        }

        /// <summary>
        /// 全部清除（异步方式）
        /// </summary>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(this.ClearWork, null, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// On failure syncState is left as it was, so a failed clear does not mark the object
        /// Error.
        /// </summary>
        private bool ClearWork(AsyncTask task, object userState)
        {
            bool ok = this.OnClear(task, userState);
            if (ok)
            {
                this.syncState = SyncState.Loaded;
            }
            return ok;
        }

        /// <summary>
        /// The default clears nothing and reports success, so ClearAll on a subclass without an
        /// override just sets Loaded.
        /// </summary>
        protected virtual bool OnClear(AsyncTask task, object userState)
        {
            return true;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.OnlyNewMode:
                    //这里不需要做任何操作。
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.OnlyModifyMode:
                    // Modify mode needs current data. If the object is already Loaded, a
                    // DummyAsyncTask built with true is returned; otherwise a real Load runs and
                    // sets Loading first.
                    if (this.SyncState == SyncState.Loaded)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return this.Load(completed, userState);
                    }
                case Device.PurposeOfPrepareSave.AllClearAndNewMode:
                    return this.ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        #region IMobileSync 成员

        public override MobileSyncSupports SyncSupports
        {
            get
            {
                return base.SyncSupports | MobileSyncSupports.Write;
            }
        }

        #endregion

        #region IMobileList 成员

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Auto; }
        }

        #endregion

    }
}
