
/*
 * List<T> counterpart of ReadWriteSyncItemList. Save runs the subclass's OnSave in an AsyncTask,
 * and the work method can then report every element with the overall result. Elements carry no
 * item state here, so the reported action is always None. SupportSyncMethods adds All to Auto.
 */
namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 不支持单条修改的列表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal abstract class ReadWriteSyncList<T> : ReadSyncList<T>,
        IMobileWriteSync where T : class
    {
        protected abstract bool OnSave(AsyncTask task, object userState);

        protected ReadWriteSyncList()
        {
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
        /// The result is Succeed on a true return, Canceled if the task was cancelled, otherwise
        /// Failed. Item events fire only if the userState passed to this method is a
        /// SyncItemCompletedHandler. Each element is then reported in list order with that result
        /// and the task's error code and text.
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
                    SyncItemCompletedEventArgs e = new SyncItemCompletedEventArgs(userState,
                        item, result, task.ErrorCode, task.ErrorText, SyncItemAction.None);
                    itemCompleted(task, e);
                }
            }
            return ok;
        }

        #region IMobileSync 成员

        /// <summary>
        /// Write is OR'ed onto the Read flag that ReadSyncList reports.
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

        /// <summary>
        /// Combines both flags, whereas ReadWriteSync and ReadWriteSyncItemList report Auto alone.
        /// </summary>
        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Auto | MobileSyncMethods.All; }
        }

        #endregion
    }
}
