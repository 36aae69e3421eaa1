/*
 * Read-write variant of ReadSyncList. Save wraps OnSave in an AsyncTask, and SaveWork derives one
 * SyncResult from the outcome. When a per-item handler is found, SaveWork reports every list item
 * with that result. Loading and its state handling come unchanged from ReadSyncList.
 */
using ZALRELIN.Device.Backup.Core;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 同步的读写列表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    abstract class ReadWriteSyncList<T> : ReadSyncList<T>, IMobileWriteSync where T : class
    {
        // 保存调用，在线程内执行，不要直接调用，应当先检查。
        protected abstract bool OnSave(AsyncTask task, object userState);

        protected ReadWriteSyncList()
        {
        }

        #region 保存 IMobileWriteSync 成员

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
            AsyncTask task = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
            return task;

        }

        private bool SaveWork(AsyncTask task, object userState)
        {
            bool success = OnSave(task, userState);
            // Example: if OnSave returns false on a task that was cancelled, every item is
            // reported Cancelled. False without cancellation gives Failed.
            SyncResult result = success? SyncResult.Success: (task.IsCancelled? SyncResult.Cancelled : SyncResult.Failed);

            SyncItemCompletedHandler itemCompleted = userState as SyncItemCompletedHandler;
            if (itemCompleted != null)
            {
                foreach (T item in this)
                {
                    // Items carry no change state here, so each report uses SyncItemAction.None.
                    SyncItemCompletedEventArgs itemArgs = new SyncItemCompletedEventArgs(userState, item, result,
                        task.ErrorCode, task.ErrorText, SyncItemAction.None);
                    itemCompleted(task, itemArgs);
                }
            }
            return success;
        }

        public override MobileSyncSupports SyncSupports
        {
            get
            {
                return base.SyncSupports | MobileSyncSupports.Save;
            }
        }

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get
            {
                // Unlike the item-list variant, Each is offered alongside Batch.
                return MobileSyncMethods.Batch | MobileSyncMethods.Each;
            }
        }

        #endregion
    }
}
