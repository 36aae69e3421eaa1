/*
 * Read-only counterpart of ReadSync for DataItemList collections. Load marks the list Loading,
 * wraps the subclass's OnLoad in an AsyncTask and records Loaded or Error when it finishes. No
 * version field is kept here: IncVersion and SyncVersion come from the base list.
 */
using System;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Mobile目录下只读类型的同步列表对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal abstract class ReadSyncDataItemList<T, TI> : DataItemList<T, TI>, IMobileReadSync
        where T : class, IDataItem, TI
    {
        protected SyncState syncState;
        /// <summary>
        /// 获取备份组下项目总数
        /// </summary>
        /// <returns></returns>
        protected abstract bool OnLoad(AsyncTask task, object userState);

        protected ReadSyncDataItemList()
        {
        }

        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            AsyncTask task = new AsyncTask(this.OnLoadWork, null, complted, userState);
            return task;
        }

        /// <summary>
        /// The version is bumped before loading, so it changes even when OnLoad then fails. An
        /// exception sets Error and is rethrown to the task, and a false return also gives Error.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, object userState)
        {
            this.IncVersion();

            bool ok = false;
            try
            {
                ok = this.OnLoad(task, userState);
            }
            catch (Exception)
            {
                this.syncState = SyncState.Error;
                throw;
            }
            if (ok)
            {
                this.syncState = SyncState.Loaded;
            }
            else
            {
                this.syncState = SyncState.Error;
            }
            return ok;
        }

        #region IMobileReadSync 成员

        /// <summary>
        /// 异步获取
        /// </summary>
        /// <param name="Callback"></param>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            syncState = SyncState.Loading;
            AsyncTask task = this.GetLoadTask(callback, userState);
            task.Start();
            return task;
        }

        #endregion

        #region IMobileSync 成员

        /// <summary>
        /// Unlike in ReadSync, this property is settable, so code outside the load path can reset
        /// the state directly.
        /// </summary>
        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }
            set
            {
                this.syncState = value;
            }
        }

        #endregion


        #region IMobileSync 成员


        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        #endregion


        #region IMobileReadSync 成员


        /// <summary>
        /// The explicit interface implementation forwards to the SyncVersion inherited from the
        /// base list.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return this.SyncVersion; }
        }

        #endregion
    }
}
