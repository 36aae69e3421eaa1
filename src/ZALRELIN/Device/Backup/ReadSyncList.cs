/*
 * List<T> variant of ReadSync that keeps its items in the list itself. OnLoad runs inside an
 * AsyncTask started by Load or GetLoadTask. The wrapper then marks syncState Loaded or Error and
 * increments syncVersion.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Mobile目录下只读类型的同步列表对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal abstract class ReadSyncList<T> : List<T>, IMobileReadSync
    {
        protected SyncState syncState;
        protected int syncVersion = 0;

        /// <summary>
        /// 获取备份组下项目总数
        /// </summary>
        /// <returns></returns>
        protected abstract bool OnLoad(AsyncTask task, object userState);

        protected ReadSyncList()
        {
            
        }

        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            AsyncTask task = new AsyncTask(this.OnLoadWork, null, complted, userState);
            return task;
        }

        /// <summary>
        /// State and version are updated in finally, so a throwing OnLoad still leaves Error and a
        /// bumped version. For example, two loads where the second fails leave syncVersion at 2 and
        /// the state at Error.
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
        /// 异步获取
        /// </summary>
        /// <param name="Callback"></param>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Loading is set before the task is started, so readers see it from the moment Load is
            // called.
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
