/*
 * Base task that runs work synchronously in Execute and reports its outcome through progress
 * events, a Complete event, a SyncCompletedHandler callback and a lazily created wait handle.
 * Execute raises Executing, calls the overridable OnExecute, then raises Executed; on normal
 * return it fires no completion, so OnExecute overrides call FireComplete themselves, while an
 * exception from any step becomes a Failure result followed by FireComplete. FireComplete acts
 * only while isCompleted is false, so Cancel, exceptions and subclasses can each call it and only
 * the first call of a run has any effect. syncRoot is shared with callers through SyncRoot, which
 * lets a copy loop check UserAbort consistently with Cancel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using ZALRELIN.Common;
using ICmdAsyncTask = ZALRELIN.Device.iCloudBackup.ICmdAsyncTask;
using ICommand = ZALRELIN.Device.iCloudBackup.ICommand;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    public class AsyncExecuteTask : AsyncTask, ICmdAsyncTask, IDisposable, IAsyncTask, ICommand, Syromex.IOSDatabase.Photos.IProgress, IAsyncResult, IAsyncTaskEvents, ISyncTaskEvents, ITaskProgresser
    {
        /// <summary>
        /// Passed as the sender to the complete callback, so that callback never receives the task
        /// itself.
        /// </summary>
        protected object owner;

        protected SyncResult syncResult;
        protected string errorText = string.Empty;
        private int errorCode;

        private int progressPercentage;
        /// <summary>
        /// Guards the cancel-and-complete sequence, wait-handle creation and IsCompleted reads;
        /// exposed through SyncRoot for code that checks UserAbort.
        /// </summary>
        private object syncRoot = new object();
        private object asyncState;
        /// <summary>
        /// Set by FireComplete and reset by Execute at the start of each run.
        /// </summary>
        private bool isCompleted;
        private bool executed;
        private bool isCancelled;
        /// <summary>
        /// Null until AsyncWaitHandle is first read; closed and cleared by Dispose.
        /// </summary>
        protected ManualResetEvent resetEvent;
        protected SyncCompletedHandler complete;

        private ProgressChangedEventHandler progressChangedHandler;
        private EventHandler completeHandler;
        private EventHandler executingHandler;
        private EventHandler executedHandler;

        #region IAsyncTask events
        /// <summary>
        /// Occurs when the background process starts to compute time 
        /// </summary>
        public event EventHandler Executing
        {
            // Lock-free subscription: read the current delegate, combine, and store it only if the
            // field still holds what was read; if another thread changed it meanwhile, the loop
            // retries with the fresh value so neither subscription is lost. The remove accessor
            // and the other three events use the same loop.
            add
            {
                while (true)
                {
                    EventHandler handler = this.executingHandler; //读入旧的委托
                    EventHandler newHandler = (EventHandler)Delegate.Combine(handler, value);
                    if ((object)Interlocked.CompareExchange(ref this.executingHandler, newHandler, handler) == (object)handler)
                    {
                        break;
                    }
                }
            }
            // Delegate.Remove of a handler that is not subscribed returns the list unchanged, so
            // the swap still succeeds and the loop ends.
            remove
            {
                while (true)
                {
                    EventHandler handler = this.executingHandler; //读旧的值
                    EventHandler newHandler = (EventHandler)Delegate.Remove(handler, value);
                    if ((object)Interlocked.CompareExchange(ref this.executingHandler, newHandler, handler) == (object)handler)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the execute background process end.
        /// </summary>
        public event EventHandler Executed
        {
            add
            {
                while (true)
                {
                    EventHandler handler = this.executedHandler; //读入旧的委托
                    EventHandler newHandler = (EventHandler)Delegate.Combine(handler, value);
                    if ((object)Interlocked.CompareExchange(ref this.executedHandler, newHandler, handler) == (object)handler)
                    {
                        break;
                    }
                }
            }
            remove
            {
                while (true)
                {
                    EventHandler handler = this.executedHandler; //读旧的值
                    EventHandler newHandler = (EventHandler)Delegate.Remove(handler, value);
                    if ((object)Interlocked.CompareExchange(ref this.executedHandler, newHandler, handler) == (object)handler)
                    {
                        break;
                    }
                }
            }
        }
        #endregion

        #region ISyncTaskEvents events
        public event ProgressChangedEventHandler ProgressChanged
        {
            add
            {
                while (true)
                {
                    ProgressChangedEventHandler handler = this.progressChangedHandler; //读入旧的委托
                    ProgressChangedEventHandler newHandler = (ProgressChangedEventHandler)Delegate.Combine(handler, value);
                    if ((object)Interlocked.CompareExchange(ref this.progressChangedHandler, newHandler, handler) == (object)handler)
                    {
                        break;
                    }
                }
            }
            remove
            {
                while (true)
                {
                    ProgressChangedEventHandler handler = this.progressChangedHandler;//读入旧的委托
                    ProgressChangedEventHandler newHandler = (ProgressChangedEventHandler)Delegate.Remove(handler, value);
                    if ((object)Interlocked.CompareExchange(ref this.progressChangedHandler, newHandler, handler) == (object)handler)
                    {
                        break;
                    }
                }
            }
        }
        #endregion

        #region ISyncAsyncTask events
        /// <summary>
        /// Occurs when IAsyncTask complete.
        /// </summary>
        public event EventHandler Complete
        {
            add
            {
                while (true)
                {
                    EventHandler handler = this.completeHandler; //读入旧的委托
                    EventHandler newHandler = (EventHandler)Delegate.Combine(handler, value);
                    if ((object)Interlocked.CompareExchange(ref this.completeHandler, newHandler, handler) == (object)handler)
                    {
                        break;
                    }
                }
            }
            remove
            {
                while (true)
                {
                    EventHandler handler = this.completeHandler;  //读旧的值
                    EventHandler newHandler = (EventHandler)Delegate.Remove(handler, value);
                    if ((object)Interlocked.CompareExchange(ref this.completeHandler, newHandler, handler) == (object)handler)
                    {
                        break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Dispose(false) releases nothing, so the wait handle is closed only by an explicit
        /// Dispose.
        /// </summary>
        ~AsyncExecuteTask()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// The asyncState constructor runs first, then owner and the callback are stored.
        /// </summary>
        public AsyncExecuteTask(object owner, object asyncState, SyncCompletedHandler complete)
            : this(asyncState)
        {
            this.owner = owner;
            this.complete = complete;
        }


        #region IAsyncTask

        public AsyncExecuteTask(object asyncState)
        {
            this.asyncState = asyncState;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closing and nulling the event means a later AsyncWaitHandle read creates a new,
        /// unsignaled one.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.resetEvent != null)
                {
                    this.resetEvent.Close();
                    this.resetEvent = null;
                }
            }
        }

        /// <summary>
        /// Execute
        /// </summary>
        public void Execute()
        {
            // Reset
            this.isCompleted = false;

            lock (this.syncRoot)
            {
                executed = true;
            }

            // A task already cancelled, or whose result is UserAbort, skips all three steps, and
            // no completion is fired here.
            if (!UserAbort)
            {

                // Events
                try
                {
                    // Handlers and the work run on the thread that called Execute; Execute returns
                    // only when they finish.
                    OnExecuting(EventArgs.Empty);
                    OnExecute();
                    OnExecuted(EventArgs.Empty);

                    // Reset execute flag
                    lock (syncRoot)
                    {
                        executed = false;
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions from handlers or OnExecute are traced; a task not yet completed
                    // ends as Failure with the message in ErrorText, so waiters are released.
                    Trace.WriteLine("AsyncExecuteTask execute exception: " + ex.Message);
                    Trace.Write(ex.StackTrace);
                    if (!this.isCompleted)
                    {
                        this.syncResult = SyncResult.Failure;
                        this.errorText = ex.Message;
                    }
                    // Has no effect if the work had already completed the task before throwing.
                    FireComplete();
                }

            }

        }

        /// <summary>
        /// On exeuting
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnExecuting(EventArgs e)
        {
            EventHandler executingHandler = this.executingHandler;
            if (executingHandler != null)
            {
                executingHandler(this, e);
            }
        }

        /// <summary>
        /// On executed
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnExecuted(EventArgs e)
        {
            EventHandler executedHandler = this.executedHandler;
            if (executedHandler != null)
            {
                executedHandler(this, e);
            } 
        }

        protected virtual void OnExecute()
        {

        }

        /// <summary>
        /// Execute result
        /// </summary>
        public SyncResult SyncResult
        {
            get { return this.syncResult; }
            set { this.syncResult = value; }
        }

        public string ErrorText
        {
            get { return this.errorText; }
            set { this.errorText = value; }
        }

        public int ErrorCode
        {
            get { return this.errorCode; }
            set { this.errorCode = value; }
        }

        #endregion

        #region ISyncTaskEvents
        /// <summary>
        /// OnProgress
        /// </summary>
        /// <param name="percent"></param>
        public void OnProgress(int percent)
        {
            this.OnProgress(percent, (object)null);
        }

        /// <summary>
        /// OnProgress
        /// </summary>
        /// <param name="percent"></param>
        /// <param name="userState"></param>
        protected void OnProgress(int percent, object userState)
        {
            // Stores the percent for ProgressPercentage, then lets any handler set Cancel on the
            // event args to cancel the task.
            this.progressPercentage = percent;
            CancelableProgressChangedEventArgs e = new CancelableProgressChangedEventArgs(percent, userState);
            
            this.OnProgress(e);

            if (e.Cancel)
            {
                this.Cancel();
            }
        }

        /// <summary>
        /// OnProgress
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnProgress(ProgressChangedEventArgs e)
        {
            ProgressChangedEventHandler progressChangedHandler = this.progressChangedHandler;

            if (progressChangedHandler != null)
            {
                progressChangedHandler(this, e);
            }
        }
        #endregion
        #region IAsyncTask
        /// <summary>
        /// Cancel
        /// </summary>
        public virtual void Cancel()
        {
            // Completion runs inside the lock, so every callback executes while syncRoot is held,
            // and other threads reading IsCompleted or AsyncWaitHandle wait until the callbacks
            // return. Cancelling an already completed task changes nothing.
            lock (this.syncRoot)
            {
                // Check if already completed
                if (!this.isCompleted)
                {
                    // flags
                    this.isCancelled = true;
                    this.syncResult = SyncResult.UserAbort;
                    this.errorText = "UserAbort";

                    FireComplete();
                }
            }
        }

        
        /// <summary>
        /// WaitDone
        /// </summary>
        /// <returns></returns>
        public bool WaitDone()
        {
            return this.WaitDone(-1);
        }

        /// <summary>
        /// WaitDone wait miliseconds then timeout
        /// </summary>
        /// <param name="millisecondsTimeout"></param>
        /// <returns></returns>
        public bool WaitDone(int millisecondsTimeout)
        {
            // A timeout of -1 waits without limit. The return value reflects syncResult at the
            // moment of return, not whether the wait timed out.
            if (!this.isCompleted)
            {
                WaitHandle handle = AsyncWaitHandle;
                handle.WaitOne(millisecondsTimeout, false);
            }

            return this.syncResult == SyncResult.Success;
        }

        /// <summary>
        /// FireComplete
        /// </summary>
        public void FireComplete()
        {
            // Order matters: progress 100, the Complete event, the callback, then the signal, so
            // waiters are released only after every handler has returned. If a progress handler
            // asks to cancel here, Cancel sees isCompleted already true and does nothing.
            if (!this.isCompleted)
            {
                // set complete
                this.isCompleted = true;

                // FeedBack complete
                OnProgress(100);

                // Fire event
                OnComplete(EventArgs.Empty);

                // invoke callback
                this.SyncCompleted(new SyncCompletedEventArgs(this.asyncState, null, this.syncResult, errorCode, errorText, null, 100, null));

                // Signal completition
                if (this.resetEvent != null)
                {
                    bool rb = this.resetEvent.Set();
                }
            }
        }

        /// <summary>
        /// Invokes the constructor's callback with owner as the sender; a task built with only
        /// asyncState has none.
        /// </summary>
        protected virtual void SyncCompleted(SyncCompletedEventArgs e)
        {
            SyncCompletedHandler completeCallback = this.complete;
            if (completeCallback != null)
            {
                completeCallback(this.owner, e);
            }
        }

        /// <summary>
        /// OnComplete
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnComplete(EventArgs e)
        {
            EventHandler completeHandler = this.completeHandler;
            if (completeHandler != null)
            {
                completeHandler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IAsyncResult members
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (this.syncRoot)
                {
                    // On-demand create the reset event
                    if (this.resetEvent == null)
                    {
                        // The event starts unsignaled, so a task that finished before the handle
                        // was first requested is signaled at once and a late waiter does not
                        // block.
                        this.resetEvent = new ManualResetEvent(false);
                        // check if already complete
                        if (this.isCompleted)
                        {
                            this.resetEvent.Set();
                        }
                    }
                    return this.resetEvent;
                }
            }
        }

        public bool CompletedSynchronously
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.isCompleted;
                }
            }
        }

        public bool IsCompleted
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.isCompleted;
                }
            }
        }

        public bool IsSuccessCompleted
        {
            get { return this.IsCompleted && this.syncResult == SyncResult.Success; }
        }

        public bool IsCancelled
        {
            get { return this.isCancelled; }
        }
        /// <summary>
        /// Also true when syncResult was set to UserAbort through the property without Cancel being
        /// called.
        /// </summary>
        public bool UserAbort
        {
            get
            {
                return this.isCancelled || this.syncResult == SyncResult.UserAbort;
            }
        }
        public object AsyncState
        {
            get
            {
                return this.asyncState;
            }
        }

        #endregion IAsyncResult members
        public object SyncRoot             { get { return this.syncRoot; } }

        /// <summary>
        /// Reports 100 once completed, whatever value was last passed to OnProgress.
        /// </summary>
        public int ProgressPercentage  //最新获取的备份进度
        {
            get
            {
                if (IsCompleted)
                {
                    return 100;
                }
                return progressPercentage;
            }
        }
    }
} 
