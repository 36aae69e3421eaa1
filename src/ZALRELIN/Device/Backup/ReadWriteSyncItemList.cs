
/*
 * Adds whole-list saving to ReadSyncDataItemList. Save wraps the subclass's OnSave in an
 * AsyncTask. Afterwards the work method can report each item with the overall result and an action
 * taken from the item's ItemState. Reset empties the list, returns the state to None and bumps the
 * version so pollers see the change.
 */
namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 不支持单条修改的列表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal abstract class ReadWriteSyncItemList<T, TI> : ReadSyncDataItemList<T, TI>,
        IMobileWriteSync where T : class, IDataItem, TI
    {
        protected abstract bool OnSave(AsyncTask task, object userState);

        protected ReadWriteSyncItemList()
        {
        }

        /// <summary>
        /// ListClear comes from the base list; the IncVersion call afterwards makes SyncVersion
        /// differ from its value before the reset.
        /// </summary>
        public void Reset()
        {
            this.ListClear();
            this.syncState = SyncState.None;
            this.IncVersion();
        }

        #region IMobileListSync 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = this.GetSaveTask(allCompleted, itemCompleted, userState);
            task.Start();
            return task;
        }

        #endregion


        #region IMobileWriteSync 成员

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
        /// The whole list gets one result: Succeed if OnSave returned true, else Canceled if the
        /// task was cancelled, else Failed. Per-item events are raised only when the userState
        /// handed to this method is a SyncItemCompletedHandler. Every item then gets that same
        /// result plus the task's error code and text; for example, a cancelled save of three items
        /// raises three Canceled events.
        /// </summary>
        private bool SaveWork(AsyncTask task, object userState)
        {
            bool ok = this.OnSave(task, userState);
            SyncResult result;
            if (ok)
            {
                result = SyncResult.Succeed;
            }
            else if (task.IsCancelled)
            {
                result = SyncResult.Canceled;
            }
            else
            {
                result = SyncResult.Failed;
            }
            SyncItemCompletedHandler itemCompleted = userState as SyncItemCompletedHandler;
            if (itemCompleted != null)
            {
                foreach (T item in this)
                {
                    SyncItemAction action;
                    // New, Delete and Modify map to the matching action; any other item state
                    // reports None.
                    switch (item.ItemState)
                    {
                        case DataItemState.New:
                            action = SyncItemAction.New;
                            break;
                        case DataItemState.Delete:
                            action = SyncItemAction.Delete;
                            break;
                        case DataItemState.Modify:
                            action = SyncItemAction.Modify;
                            break;
                        default:
                            action = SyncItemAction.None;
                            break;
                    }
                    SyncItemCompletedEventArgs e = new SyncItemCompletedEventArgs(userState,
                        item, result, task.ErrorCode, task.ErrorText,action);
                    itemCompleted(task, e);
                }
            }
            return ok;
        }

        #region IMobileSync 成员

        /// <summary>
        /// Write is added to whatever the base reports, which is Read by default.
        /// </summary>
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
