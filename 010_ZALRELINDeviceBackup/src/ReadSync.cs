/*
 * Base for read-only sync objects. Load or SyncLoad wraps OnLoadWork in an AsyncTask, OnLoadWork
 * runs the subclass's OnLoad, and the outcome is recorded in syncState and syncVersion for readers
 * that may be on other threads. Load marks the state Fetching before the task starts, while
 * SyncLoad leaves it unchanged until the worker finishes.
 */
using ZALRELIN.Device.Backup.Core;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 同步只读的基类
    /// </summary>
    abstract class ReadSync : IMobileReadSync
    {
        protected SyncState syncState;  // 同步状态 :未同步、已成功同步、同步失败
        protected int syncVersion;      // 同步版本号，同步后改变

        // 在工作线程内运行，如过耗时，会导致UI操作界面被卡住，应当异步执行。
        protected abstract bool OnLoad(AsyncTask task, object userState);

        protected ReadSync()
        {
        }

        // 这三个函数可能在不同的线程执行
        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            // No per-item handler is passed, so only the overall completion callback and userState
            // reach the task.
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
                // This runs in finally, so an exception from OnLoad still leaves success false.
                // The state becomes Failed and syncVersion is bumped before the exception
                // propagates.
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

        public bool SyncLoad()
        {
            AsyncTask task = this.GetLoadTask(null, null);
            // The result is read straight after Start(true) returns, so this relies on that call
            // completing the work first.
            task.Start(true);
            return task.IsSuccessCompleted;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {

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
