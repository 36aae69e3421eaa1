/*
 * List-backed twin of ReadSync: the object is itself a List<T> that OnLoad fills. Load runs
 * OnLoadWork in an AsyncTask and records the outcome in syncState and syncVersion. Load sets
 * Fetching first, then the worker sets Fetched or Failed and bumps the version.
 */
using System.Collections.Generic;
using ZALRELIN.Device.Backup.Core;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 同步只读的列表基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    abstract class ReadSyncList<T> : List<T>, IMobileReadSync
    {
        protected SyncState syncState;  // 同步状态 :未同步、已成功同步、同步失败
        /// <summary>
        /// Incremented after every load attempt, successful or not, so readers can spot a change by
        /// comparing values.
        /// </summary>
        protected int syncVersion;      // 同步版本号，同步后改变

        // 在工作线程内运行，如过耗时，会导致UI操作界面被卡住，应当异步执行。
        protected abstract bool OnLoad(AsyncTask task, object userState);

        protected ReadSyncList()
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
            bool success = false;
            try
            {
                success = this.OnLoad(task, userState);
            }
            finally
            {
                // This is in finally, so a throwing OnLoad leaves success false: the state turns
                // Failed and the version still rises before the exception leaves.
                if (success == true)
                {
                    this.syncState = SyncState.Fetched;
                }
                else
                {
                    this.syncState = SyncState.Failed; 
                }
                ++this.syncVersion;
            }
            return success;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            
            // Set before the task starts so that a reader polling SyncState sees Fetching even
            // before the worker runs.
            this.syncState = SyncState.Fetching; 

            AsyncTask task = GetLoadTask(callback, userState);
            bool success = task.Start();
            return task;
        }        

        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return this.syncVersion;
            }
        }
        public virtual MobileSyncSupports SyncSupports
        {
            get 
            {
                return MobileSyncSupports.Load;
            }
        }
    }
}
