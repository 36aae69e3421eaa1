
/*
 * Base for read-only sync objects whose loading runs as an AsyncTask. Load and SyncLoad both build
 * a task through GetLoadTask, and its work method wraps the subclass's OnLoad. After each attempt
 * the wrapper records the outcome in syncState as Loaded or Error and increments syncVersion.
 * Callers can poll SyncState and SyncVersion to see whether data arrived and how often it was
 * refreshed.
 */
namespace ZALRELIN.Device.Backup
{
    internal abstract class ReadSync : IMobileReadSync
    {
        protected SyncState syncState;
        protected int syncVersion = 0;
        /// <summary>
        /// 获取备份组下项目总数
        /// </summary>
        /// <returns></returns>
        protected abstract bool OnLoad(AsyncTask task, object userState);

        protected ReadSync()
        {
        }

        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            AsyncTask task = new AsyncTask(this.OnLoadWork, null, complted, userState);
            return task;
        }

        /// <summary>
        /// State and version are set in finally, so an OnLoad that throws still ends as Error with
        /// the version bumped. For example, version 3 becomes 4 whether the load succeeded,
        /// returned false or threw.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, object userState)
        {
            bool ok = false;
            try
            {
                ok = this.OnLoad(task, userState);
            }
            finally
            {
                if (ok)
                {
                    this.syncState = SyncState.Loaded;
                }
                else
                {
                    this.syncState = SyncState.Error;
                }
                this.syncVersion++;
            }
            return ok;
        }

        #region IMobileReadSync 成员

        /// <summary>
        /// 同步获取
        /// </summary>
        public bool SyncLoad()
        {
            // Unlike Load, this path does not set Loading first, so the state keeps its old value
            // until the work method finishes.
            AsyncTask task = this.GetLoadTask(null,null);
            task.Start(true);
            return task.IsSuccessCompleted;
        }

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

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        #endregion

    }
}
