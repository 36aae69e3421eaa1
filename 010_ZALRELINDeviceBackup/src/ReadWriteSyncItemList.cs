/*
 * Read-write variant of ReadSyncDataItemList. Save wraps OnSave in an AsyncTask. SaveWork then
 * turns the outcome into a SyncResult and, when a per-item handler is found, reports each item
 * with an action taken from its ItemState. Reset empties the list and returns it to NotFetched.
 */
using ZALRELIN.Device.Backup.Core;

namespace ZALRELIN.Device.Backup
{
    abstract class ReadWriteSyncItemList<T, TI> : ReadSyncDataItemList<T, TI>, IMobileWriteSync where T : class, TI, IDataItem
    {
        // 保存调用，在线程内执行，不要直接调用，应当先检查。
        protected abstract bool OnSave(AsyncTask task, object userState);

        protected ReadWriteSyncItemList()
        {
        }
        public void Reset()
        {
            // Raising the version after the clear lets readers comparing SyncVersion see that the
            // contents changed.
            this.ListClear();
            this.syncState = SyncState.NotFetched;
            this.IncVersion();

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
            // Success wins. Otherwise a cancelled task is reported as Cancelled rather than
            // Failed, so the per-item reports can tell the two apart.
            SyncResult result = success ? SyncResult.Success : (task.IsCancelled?SyncResult.Cancelled : SyncResult.Failed);
            SyncItemCompletedHandler itemCompleted = userState as SyncItemCompletedHandler;
            if (itemCompleted != null)
            {
                // Every item in the list is reported, including unchanged ones, with the same
                // overall result and the task's error details.
                foreach (T item in this)
                {
                    SyncItemAction action;
                    // Added, Modified and Deleted map to Add, Modify and Delete; any other state
                    // reports None.
                    switch (item.ItemState)
                    {
                        case DataItemState.Added:
                            action = SyncItemAction.Add;
                            break;
                        case DataItemState.Modified:
                            action = SyncItemAction.Modify;
                            break;
                        case DataItemState.Deleted:
                            action = SyncItemAction.Delete;
                            break;
                        default:
                            action = SyncItemAction.None;
                            break;
                    }
                    SyncItemCompletedEventArgs itemArgs = new SyncItemCompletedEventArgs(userState, item, result,
                        task.ErrorCode, task.ErrorText, action);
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

        /// <summary>
        /// Only batch saving is offered, whereas the plain list variant also offers Each.
        /// </summary>
        public virtual MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Batch;
            }
        }

        #endregion
    }
}
