/*
 * Runs a unit of work as a task that reports progress, carries success and error state, and can
 * run, wait on or cancel child tasks. A task runs through one of two paths: Start queues or calls
 * DoWork, while Run and StartByScheduler call DoWorkV2, which also notifies the owning scheduler.
 * While a task waits on or runs children, it keeps them in childTasks so that Cancel reaches them.
 * The task maps child progress into its own percentage, either by step counters or through
 * AsyncTaskStep, which gives a child a weighted slice of the parent's range. DummyAsyncTask is
 * complete as soon as it is built, and MultiAsyncTask runs a queue of tasks one after another
 * inside its own work method.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Threading;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
	
    public class AsyncTask : BaseAsyncTask, IAsyncTask, IAsyncTask2, IAsyncTaskExecution, IAsyncTaskControl, ISchedulableAsyncTask
    {
        public AsyncTask ()
        {

        }

        /// <summary>
        /// Only the completion state is stored; with no work callback, OnWork returns the current
        /// isSuccess unless a subclass overrides it.
        /// </summary>
        public AsyncTask (object userState) : base (){
            this.userState = userState;
        }

        /// <summary>
        /// The callback kept in asyncCompleted is invoked by OnCompleted, with this task as
        /// argument, before the base completion handling.
        /// </summary>
        public AsyncTask (AsyncCallback callback, object userState) : base () {
            this.userState = userState;
            asyncCompleted = callback;
        }

        public AsyncTask (SyncCompletedHandler complete, object userState) : base(complete, userState){
        }

        public AsyncTask (string name, SyncCompletedHandler completed, object userState)
            : base(name, completed, userState)
        {
        }

        /// <summary>
        /// The cast on null selects the SyncCompletedHandler overload, since a bare null would
        /// match the AsyncCallback overload as well.
        /// </summary>
        public AsyncTask (AsyncTaskWorkCallback workCallback, object workUserState) : this (workCallback, workUserState, (SyncCompletedHandler)null, null){
        }

        public AsyncTask (AsyncTaskWorkCallback workCallback, object workUserState, 
            SyncCompletedHandler complete, object completeUserState) : base (complete, completeUserState){
            this.workCallback = workCallback;
            this.workUserState = workUserState;
        }

        /// <summary>
        /// Completion for this form is reported only through asyncCompleted, which OnCompleted
        /// invokes; no handler is passed to the base.
        /// </summary>
        public AsyncTask (AsyncTaskWorkCallback workCallback, object workUserState, 
            AsyncCallback complete, object completeUserState) {
            this.workCallback = workCallback;
            this.workUserState = workUserState;
            this.asyncCompleted = complete;
            this.userState = completeUserState;
        }
        /// <summary>
        /// 父任务(如子任务在其他父任务中被调度和执行)
        /// </summary>
        public IAsyncTask ParentTask {
            get{ return parentTask; }
        }
        /// <summary>
        /// 任务调度器
        /// </summary>
        public IAsyncTaskScheduler Scheduler {
            get { return scheduler; }
        }
        /// <summary>
        /// 以特定阻塞方式等待任务运行结束
        /// </summary>
        /// <param name="parentTask">父任务</param>
        /// <param name="milliseconds">最大等待时长</param>
        public bool WaitDone (IAsyncTask parentTask, int milliseconds) {
            // The previous parent is saved and put back in finally, so the caller counts as parent
            // only while the wait lasts, even if WaitDone throws.
            IAsyncTask lastParentTask = this.parentTask;
            try {
                this.parentTask = parentTask;
                return WaitDone(milliseconds);
            }
            finally {
                this.parentTask = lastParentTask;
            }
        }

        /// <summary>
        /// Only the state and the completed flag are cleared, so Start and AddToSchedule accept the
        /// task again; error fields and step counters keep their values.
        /// </summary>
        protected void Reset () {
            taskState = AsyncTaskState.None;
            isCompleted = false;
        }

        /// <summary>
        /// childTasks is non-null only while this task waits on or executes children, so
        /// cancellation spreads only to the children in use at that moment; the array is dropped
        /// before the base cancel runs.
        /// </summary>
        public override void Cancel () {
            if (childTasks != null) {
                foreach (IAsyncTask task in childTasks) {
                    task.Cancel();
                }
                childTasks = null;
            }
            base.Cancel();
        }

        protected override void OnCanceling (EventArgs e) {
            base.OnCanceling(e);
            // A task that was never started has no worker to complete it, so for the asynchronous
            // mode Complete is invoked through the delegate's BeginInvoke rather than on the
            // cancelling thread.
            if (taskState == AsyncTaskState.None) {
                if (!synchronous) {
                    WaitCallback wc = new WaitCallback(Complete);
                    IAsyncResult ar = wc.BeginInvoke(null, null, null);
                }
            }
        }

        /// <summary>
        /// Adapts the parameterless Complete to the WaitCallback signature so it can be invoked
        /// through a delegate.
        /// </summary>
        private void Complete (object state) {
            Complete();
        }

        public bool WaitTaskDone(IAsyncTask task, int millisecondsTimeout)
        {
            return WaitTaskDone(task, new IAsyncTask[] { task }, millisecondsTimeout);
        }

        public bool WaitTaskDone(IAsyncTask task, IAsyncTask[] childrens)
        {
            return WaitTaskDone(task, childrens, -1);
        }
        /// <summary>
        /// Returns false without waiting if this task is cancelled or task is null. While a step
        /// count is set, the child's percentage is folded into the current step through
        /// OnStepProgressChanged. After the wait, a completed child that implements IAsyncTask2 has
        /// its code, text and exception copied over this task's, even when the child succeeded.
        /// </summary>
        public bool WaitTaskDone(IAsyncTask task, IAsyncTask[] childrens, int millisecondsTimeout)
        {
            if (IsCancelled)
            {
                return false;
            }
            if (task == null)
            {
                return false;
            }
            if (stepCount > 0)
            {
                // Removing before adding keeps a single subscription even if the handler is
                // already attached.
                task.ProgressChanged -= new ProgressChangedEventHandler(OnStepProgressChanged);
                task.ProgressChanged += new ProgressChangedEventHandler(OnStepProgressChanged);
            }
            // A null childrens array makes the waited task the only child that Cancel will reach.
            if (childrens != null)
            {
                childTasks = childrens;
            }
            else
            {
                childTasks = new IAsyncTask[] { task };
            }
            try
            {
                return task.WaitDone(millisecondsTimeout);
            }
            finally
            {
                task.ProgressChanged -= new ProgressChangedEventHandler(OnStepProgressChanged);
                if (task.IsCompleted)
                {
                    IAsyncTask2 task2 = task as IAsyncTask2;
                    if (task2 != null)
                    {
                        this.errorCode = task2.ErrorCode;
                        this.errorText = task2.ErrorText;
                        this.error = task2.Error;
                    }
                }
                childTasks = null;
            }
        }

        public bool WaitTaskDone(IAsyncTask task)
        {
            return WaitTaskDone(task, -1);
        }

        public bool WaitAll (params IAsyncTask[] tasks) {
            return WaitAll(tasks, -1);
        }

        /// <summary>
        /// Each task's AsyncWaitHandle is collected in array order; WaitHandle.WaitAll returns
        /// false when the timeout expires first, and -1 waits without limit.
        /// </summary>
        public bool WaitAll (IAsyncTask[] tasks, int millisecondsTimeout)
        {
            if (IsCancelled)
            {
                return false;
            }
            childTasks = tasks;
            try {
                WaitHandle[] handles = new WaitHandle[tasks.Length];
                int i = 0;
                foreach (IAsyncTask task in tasks) {
                    handles[i] = task.AsyncWaitHandle;
                    i++;
                }
                return WaitHandle.WaitAll(handles, millisecondsTimeout, true);
            }
            finally
            {
                childTasks = null;
            }
        }

        public IAsyncTask WaitAny (params IAsyncTask[] tasks) {
            return WaitAny(tasks, -1);
        }

        /// <summary>
        /// Returns the task whose handle was signalled (the lowest index if several are), or null
        /// when this task is cancelled or the wait times out.
        /// </summary>
        public IAsyncTask WaitAny (IAsyncTask[] tasks, int millisecondsTimeout) {
            if (IsCancelled)
            {
                return null;
            }
            childTasks = tasks;
            try {
                WaitHandle[] handles = new WaitHandle[tasks.Length];
                int i = 0;
                foreach (IAsyncTask task in tasks) {
                    handles[i] = task.AsyncWaitHandle;
                    i++;
                }
                int ret = WaitHandle.WaitAny(handles, millisecondsTimeout, true);
                // WaitHandle.WaitAny reports a timeout as 258, which the range check already
                // excludes for arrays shorter than that.
                if (ret >= 0 && ret < tasks.Length && ret != 0x102) {// 258 = WAIT_TIMEOUT
                    return tasks[ret];
                }
                return null;
            }
            finally{
                childTasks = null;
            }
        }

        /// <summary>
        /// Only a task in state None starts: step counters reset, state becomes Waiting, and DoWork
        /// runs either on this thread (returning IsSuccessCompleted) or on the thread pool
        /// (returning true at once, whatever QueueUserWorkItem returns). A task that has already
        /// started is waited on instead.
        /// </summary>
        public bool Start (bool synchronous, object workUserState) {
            if (taskState == AsyncTaskState.None) {
                stepCount = 0;
                stepIndex = 0;
                taskState = AsyncTaskState.Waiting;
                this.synchronous = synchronous;
                this.workUserState = workUserState;
                if (synchronous) {
                    DoWork(workUserState);
                    return IsSuccessCompleted;
                }
                else {
                    bool flag = ThreadPool.QueueUserWorkItem(new WaitCallback(DoWork), workUserState);
                    return true;
                }
            }
            else {
                return WaitDone();
            }
        }

        public bool Start (bool synchronous) {
            return Start(synchronous, this.workUserState);
        }

        /// <summary>
        /// Seeds the outcome of an earlier task before starting. isSuccess is combined with AND, so
        /// a false already stored stays false, and error fields are copied only for a failure.
        /// Unlike Start, it returns false without waiting when the task has already started.
        /// </summary>
        public bool StartWithStatus (bool synchronous, 
            bool isSuccess, bool isCancelled, int errorCode, string errorText, Exception error) {
            if (taskState == AsyncTaskState.None) {
                this.isSuccess &= isSuccess;
                this.isCancelled = isCancelled;
                if (!isSuccess){
                    this.errorCode = errorCode;
                    this.errorText = errorText;
                    this.error = error;
                }
                return Start(synchronous);
            }
            return false;
        }

        /// <summary>
        /// Applies the same seeding as StartWithStatus whatever the state, then runs the task if it
        /// is None or Waiting, or otherwise waits for it.
        /// </summary>
        public bool RunWithStatus (bool isSuccess, bool isCancelled, int errorCode, string errorText, Exception error) {
            this.isSuccess &= isSuccess;
            this.isCancelled = isCancelled;
            if (!isSuccess) {
                this.errorCode = errorCode;
                this.errorText = errorText;
                this.error = error;
            }
            if (State == AsyncTaskState.None ||
                State == AsyncTaskState.Waiting) {
                return Run();
            }
            return WaitDone();
        }

        public bool Start () {
            return Start(false);
        }
        /// <summary>
        /// 在当前任务内部执行子任务
        /// </summary>
        /// <param name="task">子任务</param>
        /// <param name="workUserState">任务的参数</param>
        public bool ExecuteTask (IAsyncTask task, object workUserState) {
            // An AsyncTask that has not started is executed here as a synchronous subtask; a
            // started AsyncTask, or any other IAsyncTask, is only waited on.
            AsyncTask asyncTask = task as AsyncTask;
            if (asyncTask != null) {
                if (!asyncTask.IsStarted) {
                    // asyncTask has the static type AsyncTask, so this binds to
                    // ExecuteTask(AsyncTask, object) and not back to this method.
                    return ExecuteTask(asyncTask, workUserState);
                }
            }
            return WaitTaskDone(task);
        }

        public bool ExecuteTask (IAsyncTask task) {
            return ExecuteTask(task, (object)null);
        }
        /// <summary>
        /// 执行子任务
        /// </summary>
        /// <param name="task">子任务</param>
        public bool ExecuteTask (AsyncTask task) {
            if (task != null) {
                return ExecuteTask(task, task.WorkUserState);
            }
            return false;
        }
        /// <summary>
        /// 执行子任务
        /// </summary>
        /// <param name="task">子任务</param>
        /// <param name="workUserState">任务的参数</param>
        public bool ExecuteTask (AsyncTask task, object workUserState) {
            // The child is flagged as a subtask so its DoWork skips its own 0% and 100% reports,
            // and its progress is routed into this task's step progress. It runs synchronously on
            // the calling thread. In finally, the child's error fields are copied unconditionally,
            // so a successful child replaces this task's error values with its own. Returns false
            // for a null task or when this task is cancelled.
            if (task != null) {
                if (!this.IsCancelled) {
                    task.isSubTask = true;
                    task.ProgressChanged -= new ProgressChangedEventHandler(OnStepProgressChanged);
                    task.ProgressChanged += new ProgressChangedEventHandler(OnStepProgressChanged);
                    try {
                        childTasks = new IAsyncTask[] { task };
                        // A null state calls Start(true), which falls back to the child's stored
                        // workUserState rather than passing null.
                        if (workUserState != null) {
                            return task.Start(true, workUserState);
                        }
                        else {
                            return task.Start(true);
                        }
                    }
                    finally {
                        task.ProgressChanged -= new ProgressChangedEventHandler(OnStepProgressChanged);
                        childTasks = null;
                        errorCode = task.ErrorCode;
                        errorText = task.ErrorText;
                        error = task.Error;
                    }

                }
            }
            return false;
        }

        public bool ExecuteTask (IAsyncTask task, string stepName, TaskStep stepValue, double stepWeight)
        {
            return this.ExecuteTask(task, stepName, stepValue, string.Empty, stepWeight);
        }
        public bool ExecuteTask (IAsyncTask task, string stepName, TaskStep stepValue, string valueName, double stepWeight)
        {
            // Tasks that implement IAsyncTaskControl are run inside this task; any other task is
            // only waited on as a weighted step.
            IAsyncTaskControl subAsyncTask = task as IAsyncTaskControl;
            if (subAsyncTask != null)
            {
                return ExecuteTask(subAsyncTask, stepName, stepValue, valueName, stepWeight);
            }
            else
            {
                return this.WaitTaskDone(task, -1, stepName, stepValue, valueName, stepWeight);
            }
        }
        /// <summary>
        /// Rejects a null task, this task itself, and cancellation on either side. The
        /// AsyncTaskStep opens a progress slice of stepWeight starting at this task's current
        /// percentage and announces stepName. Disposing it at the end of the using block moves
        /// progress to the end of the slice and reports the step's result. Cancellation is checked
        /// again after the step is created, because the step event handlers run in between.
        /// </summary>
        public bool ExecuteTask(IAsyncTaskControl task, string stepName, TaskStep stepValue, string valueName, double stepWeight)
        {
            if (task != null)
            {
                if (task != this)
                {
                    if (!IsCancelled)
                    {
                        if (!task.IsCancelled)
                        {
                            using (new AsyncTaskStep(this, task, stepName, stepValue, valueName, stepWeight))
                            {
                                if (!IsCancelled)
                                {
                                    if (!task.IsCancelled)
                                    {
                                        try
                                        {
                                            this.childTasks = new IAsyncTask[] { task };
                                            // Passing this as parent lets the child find a
                                            // scheduler through this task's parent chain and lets
                                            // the child's CancelAll reach this task.
                                            return task.Run(this);
                                        }
                                        finally
                                        {
                                            this.childTasks = null;
                                            // The result is awaited without a timeout before it is
                                            // merged, so this task's error fields reflect the
                                            // child even if Run returned before the child
                                            // finished.
                                            IAsyncTaskCompletedEventArgs result = task.WaitResult(-1);
                                            if (result != null)
                                            {
                                                AssignChildTaskResult(result);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public bool WaitTaskDone(IAsyncTask task, string stepName, TaskStep stepValue, double stepWeight)
        {
            return WaitTaskDone(task, -1, stepName, stepValue, string.Empty, stepWeight);
        }

        /// <summary>
        /// Runs as a weighted step like ExecuteTask, but only waits. An IAsyncTaskControl child
        /// waits with this task as its temporary parent. The result is read with a zero timeout
        /// only after the wait succeeded, and it is merged only if the child completed; a timeout
        /// returns false with nothing merged.
        /// </summary>
        public bool WaitTaskDone(IAsyncTask task, int millisecondsTimeout, string stepName, TaskStep stepValue, string valueName, double stepWeight)
        {
            if (!IsCancelled)
            {
                if (task != null && task != this)
                {
                    if (!task.IsCancelled)
                    {
                        IAsyncTask[] childrens = new IAsyncTask[] { task };
                        using (new AsyncTaskStep(this, task, stepName, stepValue, valueName, stepWeight))
                        {
                            if (!this.IsCancelled)
                            {
                                if (childrens != null)
                                {
                                    childTasks = childrens;
                                }
                                else
                                {
                                    childTasks = new IAsyncTask[] { task };
                                }
                                IAsyncTaskCompletedEventArgs completedResult = null;
                                try
                                {
                                    if (task is IAsyncTaskControl)
                                    {
                                        bool isDone = ((IAsyncTaskControl)task).WaitDone(this, millisecondsTimeout);
                                        if (isDone)
                                        {
                                            completedResult = task.WaitResult(0);
                                        }
                                        return isDone;
                                    }
                                    else
                                    {
                                        bool isDone = task.WaitDone(millisecondsTimeout);
                                        if (isDone)
                                        {
                                            completedResult = task.WaitResult(0);
                                        }
                                        return isDone;
                                    }
                                }
                                finally
                                {
                                    if (task.IsCompleted)
                                    {
                                        if (completedResult != null)
                                        {
                                            AssignChildTaskResult(completedResult);
                                        }
                                    }
                                    childTasks = null;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only non-empty child values overwrite this task's, so a child that reports no code or
        /// text leaves earlier values in place. A successful child clears the exception but not the
        /// code or text; for example, a child that succeeded with code 5 sets errorCode to 5 and
        /// error to null.
        /// </summary>
        protected virtual void AssignChildTaskResult(IAsyncTaskCompletedEventArgs result)
        {
            if (result.ErrorCode != 0)
            {
                errorCode = result.ErrorCode;
            }
            if (!string.IsNullOrEmpty(result.ErrorText))
            {
                errorText = result.ErrorText;
            }
            if (result.Error != null)
            {
                error = result.Error;
            }

            if (result.IsSuccessCompleted)
            {
                error = null;
            }
        }

        /// <summary>
        /// Only a task in state None can be queued; it becomes Waiting and remembers the scheduler,
        /// which StartByScheduler later requires to match.
        /// </summary>
        public bool AddToSchedule(IAsyncTaskScheduler scheduler)
        {
            bool isOk = State == AsyncTaskState.None;
            if (isOk)
            {
                this.scheduler = scheduler;
                this.State = AsyncTaskState.Waiting;
            }
            return isOk;
        }

        /// <summary>
        /// Returns false, without starting, for a task that is not Waiting or that belongs to
        /// another scheduler.
        /// </summary>
        public bool StartByScheduler(IAsyncTaskScheduler scheduler, bool synchronous)
        {
            if (State == AsyncTaskState.Waiting)
            {
                if (this.scheduler == scheduler)
                {
                    return StartInternal(synchronous);
                }
            }
            return false;
        }

        /// <summary>
        /// In synchronous mode DoWorkV2 runs on this thread and the result is IsSuccessCompleted;
        /// otherwise the state becomes Starting, DoWorkV2 is queued, and true is returned at once.
        /// </summary>
        private bool StartInternal(bool synchronous)
        {
            bool flag = false;
            if (synchronous)
            {
                DoWorkV2(this.workUserState);
                flag = IsSuccessCompleted;
            }
            else
            {
                State = AsyncTaskState.Starting;
                bool ret = ThreadPool.QueueUserWorkItem(new WaitCallback(DoWorkV2), this.workUserState);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Cancel reaches this task's active children; only the direct parent is cancelled here,
        /// and its own Cancel spreads to its active children.
        /// </summary>
        public void CancelAll()
        {
            Cancel();
            IAsyncTask parentTask = this.parentTask;
            if (parentTask != null)
            {
                parentTask.Cancel();
            }
        }

        public bool Run()
        {
            return Run(null);
        }

        /// <summary>
        /// Runs a task in None or Waiting. If the task's own scheduler differs from the nearest
        /// scheduler in the parent chain, the task stays Waiting, its scheduler is asked to start,
        /// and the call waits for it to finish; otherwise the work runs inline. In any other state
        /// it only waits. parentTask is cleared in finally, so ParentTask is set only while Run is
        /// in progress.
        /// </summary>
        public bool Run(IAsyncTask parentTask)
        {
            try
            {
                if (State == AsyncTaskState.None || State == AsyncTaskState.Waiting)
                {
                    this.parentTask = parentTask;

                    IAsyncTaskScheduler _currentScheduler = GetCurrentScheduler(parentTask);
                    if (scheduler != null && (scheduler != _currentScheduler))
                    {
                        this.State = AsyncTaskState.Waiting;
                        this.scheduler.StartSchedule(true);
                    }
                    else
                    {
                        return DoRun();
                    }
                }
                return WaitDone();
            }
            finally
            {
                this.parentTask = null;
            }
        }

        private bool DoRun()
        {
            DoWorkV2(this.workUserState);
            return IsSuccessCompleted;
        }

        /// <summary>
        /// Static, so it is shared by every instance and thread; DoWorkV2 saves and restores it so
        /// that nested synchronous runs unwind in order.
        /// </summary>
        private static IAsyncTask runningTask = null;

        /// <summary>
        /// Order of work: Working state, step reset, OnPreExecute, a 0% report if nothing was
        /// reported yet, OnWork, the work callback if OnWork did not invoke it, then 100% on
        /// success; each stage is skipped once CanContinue is false. An exception records the error
        /// and sets Failure unless the status is already Cancelled. The finally block completes the
        /// task, notifies the scheduler and restores runningTask whatever happened.
        /// </summary>
        private void DoWorkV2(object workUserState)
        {
            this.State = AsyncTaskState.Working;
            this.stepCount = 0;
            this.stepIndex = 0;
            IAsyncTask lastRunningTask = runningTask;
            runningTask = this;

            try
            {
                if (CanContinue)
                {
                    // A switch on a constant with only a default label acts as a single-pass block
                    // that break leaves.
                    switch (0)
                    {
                        default:
                            OnPreExecute();
                            if (CanContinue)
                            {
                                if (this.LastPercent == 0)
                                {
                                    OnProgress(0);
                                }
                            }
                            if (CanContinue)
                            {
                                // Cleared before OnWork, so an override that never calls the base
                                // OnWork leaves it false and the callback still runs below.
                                workCallbackInvoked = false;
                                // The AND keeps a failure that was seeded before the run, for
                                // example through RunWithStatus.
                                IsSuccess &= OnWork(workUserState);
                            }
                            if (CanContinue)
                            {
                                // The base OnWork also calls workCallback. The callback runs here
                                // only when OnWork did not already run it.
                                if (this.workCallback != null && !workCallbackInvoked)
                                {
                                    IsSuccess &= workCallback(this, workUserState);
                                }
                            }
                            if (CanContinue)
                            {
                                if (IsSuccess)
                                {
                                    if (LastPercent < 100)
                                    {
                                        OnProgress(100);
                                    }
                                }
                            }
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                error = ex;
                errorText = ex.Message;
                // The stack trace of each exception in the InnerException chain is written to the
                // trace output.
                while (ex != null)
                {
                    Trace.WriteLine(ex.StackTrace);
                    ex = ex.InnerException;
                }
                if (status != TaskCompletedStatus.Cancelled)
                {
                    status = TaskCompletedStatus.Failure;
                }
            }
            finally
            {
                // Completed is set before the completion callbacks so handlers see it; End is set
                // only after the scheduler has been notified and runningTask restored.
                State = AsyncTaskState.Completed;
                SyncCompletedEventArgs completedArgs = GetCompletedEventArgs();
                OnPostExecute(completedArgs);
                Complete(completedArgs);
                OnScheduleCompleted();
                runningTask = lastRunningTask;
                State = AsyncTaskState.End;
            }
        }

        protected virtual void OnPostExecute(SyncCompletedEventArgs e) {

        }

        /// <summary>
        /// The field is cleared before the scheduler is notified, so a re-entrant call does not
        /// report the task twice and the task is no longer bound to that scheduler.
        /// </summary>
        private void OnScheduleCompleted()
        {
            IAsyncTaskScheduler scheduler = this.scheduler;
            if (scheduler != null)
            {
                this.scheduler = null;
                scheduler.OnTaskCompleted(this);
            }
        }

        /// <summary>
        /// Walks up ParentTask links, starting with the given task, and returns the first non-null
        /// scheduler found; it returns null when the chain ends or reaches a task that is not an
        /// IAsyncTaskControl.
        /// </summary>
        private IAsyncTaskScheduler GetCurrentScheduler(IAsyncTask task)
        {
            IAsyncTaskControl control = task as IAsyncTaskControl;
            while (control != null)
            {
                ISchedulableAsyncTask s = control as ISchedulableAsyncTask;
                if (s != null)
                {
                    if (s.Scheduler != null)
                    {
                        return s.Scheduler;
                    }
                }
                control = control.ParentTask as IAsyncTaskControl;
            }
            return null;
        }

        /// <summary>
        /// The work path for Start. Subtasks skip the 0% and 100% reports, leaving the parent to
        /// map their progress. The outcome starts from isSuccess, so a seeded failure persists;
        /// cancellation or an exception makes it false. The outcome is passed to DoComplete between
        /// the Completed and End states.
        /// </summary>
        private void DoWork (object workUserState) {
            taskState = AsyncTaskState.Working;//执行任务
            if (!IsCancelled) {
                if (LastPercent == 0) {
                    if (!this.isSubTask) {
                        OnProgress(0);
                    }
                }
            }
            bool flag = this.isSuccess;
            try {
                if (IsCancelled) {
                    flag = false;
                }
                else {
                    flag &= OnWork(workUserState);
                }
            }
            catch (Exception ex) {
                error = ex;
                errorText = ex.Message;
                Trace.WriteLine(ex.Message);
                Trace.Write(ex.StackTrace);
                flag = false;
            }
            finally {
                if (flag) {
                    if (LastPercent < 100) {
                        if (!IsCancelled && !isSubTask) {
                            OnProgress(100);
                        }
                    }
                }
                taskState = AsyncTaskState.Completed;
                DoComplete(flag);
                taskState = AsyncTaskState.End;
            }
        }

        protected virtual void OnPreExecute () { 

        }

        /// <summary>
        /// Default work: the callback is flagged as invoked so DoWorkV2 does not call it a second
        /// time; with no callback, the current isSuccess is returned.
        /// </summary>
        protected virtual bool OnWork(object workUserState) {
            taskState = AsyncTaskState.Working;
            if (this.workCallback != null) {
                workCallbackInvoked = true;
                return workCallback(this, workUserState);
            }
            return isSuccess;
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, then invoked ahead of the base
        /// completion handling.
        /// </summary>
        protected override void OnCompleted (SyncCompletedEventArgs e) {
            taskState = AsyncTaskState.Completed;
            AsyncCallback complete = asyncCompleted;
            if (complete != null) {
                complete(this);
            }
            base.OnCompleted(e);
        }

        /// <summary>
        /// Treats the sender's percentage as progress within the current step; see
        /// ReportStepProgress for the mapping.
        /// </summary>
        public void OnStepProgressChanged (object sender, ProgressChangedEventArgs e) {
            ReportStepProgress(e.ProgressPercentage);
        }

        public void OnStepChanged (double stepWeight) {
            OnStepChanged(this.LastPercent, stepWeight);
        }

        public void OnStepChanged (int startPercent, double stepWeight) {
            OnStepChanged(string.Empty, TaskStep.Unknown, stepWeight, startPercent, TaskCompletedStatus.Unknown);
        }

        /// <summary>
        /// A positive weight moves progress to startPercent plus the weight as a percentage, capped
        /// at 100; for example, start 40 with weight 0.25 gives 65. A step event is raised only
        /// when stepName is non-empty.
        /// </summary>
        public void OnStepChanged (string stepName, TaskStep stepValue, double stepWeight, int startPercent, 
            TaskCompletedStatus status) {
            if (stepWeight > 0) {
                int rest = (int)Math.Round(stepWeight * 100);
                int percent = Math.Min(100, startPercent + rest);
                if (percent != LastPercent) {
                    OnProgress(percent);
                }
            }
            if (!string.IsNullOrEmpty(stepName)) {
                OnStepChanged(
                    new AsyncTaskStepEventArgs(this, (IAsyncTask)null, stepName, stepValue, string.Empty, status));
            }
        }

        /// <summary>
        /// The returned step has no child task, so only its weight and name matter; disposing it
        /// moves progress to the end of its slice.
        /// </summary>
        public IAsyncTaskStep OnStepStart (string stepName, TaskStep stepValue, string valueName, double stepWeight) {
            return new AsyncTaskStep(this, null, stepName, stepValue, valueName, stepWeight);
        }

        public bool OnStepChanging (string stepName, TaskStep stepValue) {
            return OnStepChanging(stepName, stepValue, string.Empty);
        }

        /// <summary>
        /// Handlers of the step event can veto the step by setting Cancel; the method returns true
        /// when the step may proceed.
        /// </summary>
        public bool OnStepChanging(string stepName, TaskStep stepValue, string valueName)
        {
            AsyncTaskStepEventArgs args = new AsyncTaskStepEventArgs(this, null, stepName,
                stepValue, valueName, TaskCompletedStatus.Unknown);
            OnStepChanged(args);
            return !args.Cancel;
        }

        /// <summary>
        /// The caller supplies the initial Cancel value, and a handler can hand back a value
        /// through UserValue.
        /// </summary>
        public bool OnStepChanging(string stepName, TaskStep stepValue, string valueName, 
                                   bool cancel, out object userValue)
        {
            AsyncTaskStepEventArgs args = new AsyncTaskStepEventArgs(this, null, stepName,
                stepValue, valueName, TaskCompletedStatus.Unknown);
            args.Cancel = cancel;
            OnStepChanged(args);
            userValue = args.UserValue;
            return !args.Cancel;
        }

        /// <summary>
        /// With steps set, each step covers 100 divided by stepCount percent, using integer
        /// division. For example, stepCount 4, stepIndex 1 and percent 50 give (100 + 50) / 4 = 37.
        /// Without steps, the percentage is passed through, capped at 100.
        /// </summary>
        public void ReportStepProgress(int percent){
            int newPercent = Math.Min(100, percent);
            int workPercent;
            if (stepCount > 0) {
                workPercent = Math.Min(100, ((stepIndex * 100) + newPercent) / stepCount);
            }
            else {
                workPercent = newPercent;
            }
            OnProgress(workPercent);
        }

        /// <summary>
        /// Advances only while stepIndex is below stepCount, reporting stepIndex * 100 / stepCount
        /// when that rises; for example, step 2 of 3 reports 66.
        /// </summary>
        public void IncStep () {
            if (stepIndex < stepCount) {
                stepIndex++;
                int percent = Math.Min(100, stepIndex * 100 / stepCount);
                if (percent > LastPercent) {
                    OnProgress(percent);
                }
            }
        }

        /// <summary>
        /// Start and DoWorkV2 reset both counters to 0, so a count set before the task starts is
        /// discarded.
        /// </summary>
        public void IncStepCount (int inc) {
            stepCount += inc;
        }

        public void IncStepCount(){
            stepCount++;
        }
        public int StepCount {
            get { return stepCount; }
            set { stepCount = value; }
        }
        public int StepIndex {
            get { return stepIndex; }
        }
        public object WorkUserState {
            get { return workUserState; }
        }
        /// <summary>
        /// True from Waiting onward, so a task queued on a scheduler counts as started even before
        /// it runs.
        /// </summary>
        public bool IsStarted {
            get { return taskState != AsyncTaskState.None; }
        }

        /// <summary>
        /// Starts true; StartWithStatus and RunWithStatus only combine into it with AND, so once
        /// false it stays false.
        /// </summary>
        protected bool isSuccess = true;
        protected bool isCancelled = false;
        private IAsyncTaskScheduler scheduler;
        private IAsyncTask parentTask;
        private AsyncCallback asyncCompleted;
        private AsyncTaskWorkCallback workCallback;
        private object workUserState;
        private int stepCount = 0;
        private int stepIndex = 0;
        /// <summary>
        /// Set by ExecuteTask(AsyncTask, object); DoWork then leaves the 0% and 100% reports to the
        /// parent.
        /// </summary>
        private bool isSubTask = false;
        private bool workCallbackInvoked = false;
        /// <summary>
        /// Non-null only while this task waits on or executes children; Cancel cancels each entry.
        /// </summary>
        private IAsyncTask[] childTasks = null;
        /// <summary>
        /// A disposable scope that maps a child's progress into a slice of the parent's progress.
        /// The slice starts at the parent's percentage when the scope is created and is stepWeight
        /// * 100 wide. The scope also relays the child's step events and announces the step's start
        /// and end under stepName.
        /// </summary>
        private class AsyncTaskStep : IAsyncTaskStep, IDisposable
        {
            public AsyncTaskStep(AsyncTask parentTask, IAsyncTask stepTask, string stepName, TaskStep stepValue, 
                string valueName, double stepWeight)
            {
                // If no name is given, the child's Name is used; the handlers attached here are
                // detached in Complete.
                if (stepTask != null)
                {
                    if (string.IsNullOrEmpty(stepName))
                    {
                        stepName = stepTask.Name;
                    }
                    stepTask.AsyncProgressChanged += new IProgressChangedEventHandler(OnStepProgress);
                    stepTask.StepChanged += new IAsyncTaskStepEventHandler(OnStepChanged);
                }

                this.parentTask = parentTask;
                this.stepTask = stepTask;
                this.stepName = stepName;
                this.stepValue = stepValue;
                // Captured once; every later slice computation is relative to this percentage
                // until OnStepProgress rescales it.
                this.startPercent = parentTask.LastPercent;
                this.stepWeight = stepWeight;
                this.valueName = valueName;

                if (!string.IsNullOrEmpty(stepName))
                {
                    parentTask.OnStepChanged(
                        new AsyncTaskStepEventArgs(parentTask, stepTask, stepName, stepValue, valueName, TaskCompletedStatus.Unknown));
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Complete();
                }
            }

            /// <summary>
            /// Runs only once, guarded by isCompleted. It detaches from the child, reads the
            /// child's result if the child completed, moves progress to the end of the slice unless
            /// the child was cancelled, and raises a final step event that carries the result or
            /// just its status. References are dropped at the end.
            /// </summary>
            public void Complete()
            {
                if (!isCompleted)
                {
                    this.isCompleted = true;
                    TaskCompletedStatus status = TaskCompletedStatus.Unknown;
                    IAsyncTaskCompletedEventArgs resultInfo = null;
                    IAsyncTask stepTask = this.stepTask;
                    if (stepTask != null)
                    {
                        stepTask.AsyncProgressChanged -= new IProgressChangedEventHandler(OnStepProgress);
                        stepTask.StepChanged -= new IAsyncTaskStepEventHandler(OnStepChanged);
                        if (stepTask.IsCompleted)
                        {
                            IAsyncTaskCompletedEventArgs result = stepTask.WaitResult(0);
                            resultInfo = result;
                            if (result != null)
                            {
                                status = result.Status;
                            }
                        }
                    }
                    AsyncTask parentTask = this.parentTask;
                    if (stepWeight > 0)
                    {
                        if (stepTask == null || !stepTask.IsCancelled)
                        {
                            // For example, startPercent 30 and stepWeight 0.5 give a target of 80.
                            int percentInc = (int)Math.Round(100 * stepWeight);
                            int stepPercent = Math.Min(100, startPercent + percentInc);
                            if (stepPercent > parentTask.LastPercent)
                            {
                                parentTask.OnProgress(stepPercent);
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(stepName))
                    {
                        if (parentTask != null)
                        {
                            AsyncTaskStepEventArgs args;
                            if (resultInfo != null)
                            {
                                args = new AsyncTaskStepEventArgs(parentTask, stepTask, stepName, stepValue, valueName, resultInfo);
                            }
                            else
                            {
                                args = new AsyncTaskStepEventArgs(parentTask, stepTask, stepName, stepValue, valueName, status);
                            }
                            parentTask.OnStepChanged(args);
                        }
                    }
                    this.parentTask = null;
                    this.stepTask = null;
                }
            }

            /// <summary>
            /// Relays child step events that no handler has marked as handled.
            /// </summary>
            private void OnStepChanged(object sender, IAsyncTaskStepEventArgs e)
            {
                if (parentTask != null)
                {
                    if (!e.Handled)
                    {
                        parentTask.OnStepChanged(e);
                    }
                }
            }

            /// <summary>
            /// With a weight, child percentage p maps to startPercent + round(p * stepWeight); for
            /// example, start 20, weight 0.5 and p 40 give 40. If the parent has already moved past
            /// that, the remaining range is rescaled and the loop recomputes. Start 20, weight 0.5
            /// and parent at 60 with p 60 give 50; the weight becomes 0.2 and the start 60, so the
            /// next pass reports 72. The loop ends once the value reaches the parent's percentage.
            /// </summary>
            private void OnStepProgress(object sender, IProgressChangedEventArgs e)
            {
                if (stepWeight > 0)
                {
                    double percentInc;
                    while (true)
                    {
                        percentInc = Math.Round(e.ProgressPercentage * stepWeight);
                        int stepPercent = Math.Min(100, startPercent + (int)Math.Round(percentInc));
                        if (stepPercent > parentTask.LastPercent)
                        {
                            parentTask.OnProgress(stepPercent);
                            break;
                        }
                        else if (stepPercent == parentTask.LastPercent) {
                            break;
                        }
                        else {
                            double scale = (100 - parentTask.LastPercent) / 100.0;
                            stepWeight = scale * stepWeight;
                            startPercent = parentTask.LastPercent;
                        }
                    }
                }
                else if (parentTask != null && parentTask.StepCount > 0)
                {
                    // Without a weight, the parent's step counters map the percentage as in
                    // ReportStepProgress, and only forward movement is reported.
                    int percent = Math.Min(100, e.ProgressPercentage);
                    int newPercent = Math.Min(100, ((parentTask.stepIndex * 100) + percent) / parentTask.StepCount);
                    if (newPercent > parentTask.LastPercent)
                    {
                        parentTask.OnProgress(newPercent);
                    }
                }
            }
            private AsyncTask parentTask;
            private IAsyncTask stepTask;
            private int startPercent;
            private string stepName;
            private TaskStep stepValue;
            private string valueName;
            private double stepWeight;
            private bool isCompleted = false;
        }
    }

    /// <summary>
    /// A task that is complete as soon as it is built; the constructors that take a handler invoke
    /// it synchronously inside the constructor, with a null sender.
    /// </summary>
    public class DummyAsyncTask : BaseAsyncTask, IAsyncTask, IAsyncTask2
    {
        /// <summary>
        /// Maps the result to Success or Failure and calls the handler immediately; the handler is
        /// not stored, so OnCompleted will not call it again.
        /// </summary>
        public DummyAsyncTask (bool result, SyncItemCompletedHandler completed, object userState) {
            this.isSuccess = result;
            this.userState = userState;
            if (completed != null) {
                SyncResult sr = SyncResult.Unknown;
                if (result) {
                    sr = SyncResult.Success;
                }
                else {
                    sr = SyncResult.Failure;
                }
                SyncItemCompletedEventArgs e = 
                    new SyncItemCompletedEventArgs(null, null, sr, 0, string.Empty, SyncItemAction.None);
                completed(null, e);
            }
            this.isCompleted = true;
        }

        /// <summary>
        /// The handler is kept so that OnCompleted, rather than the constructor, reports the
        /// result.
        /// </summary>
        public DummyAsyncTask (SyncItemCompletedHandler completed, object userState) {
            itemCompleted = completed;
            this.userState = userState;
            this.isCompleted = true;
        }

        public DummyAsyncTask (bool result, SyncCompletedHandler completed, object userState)
            : this(result, string.Empty, completed, userState)
        {

        }

        public DummyAsyncTask(bool result, string errorText, SyncCompletedHandler completed, object userState)
        {
            this.isSuccess = result;
            this.userState = userState;
            this.isCompleted = true;
            if (completed != null)
            {
                SyncResult sr = SyncResult.Unknown;
                if (result)
                {
                    sr = SyncResult.Success;
                }
                else
                {
                    sr = SyncResult.Failure;
                }
                SyncCompletedEventArgs e =
                    new SyncCompletedEventArgs(null, null, sr, 0, errorText, null);
                completed(null, e);
            }
        }

        public DummyAsyncTask (bool result, AsyncCallback callback, object userState) {
            this.isSuccess = result;
            this.userState = userState;
            this.isCompleted = true;
            if (callback != null) {
                callback(this);
            }
        }

        /// <summary>
        /// Reports Success if isSuccess is set, otherwise Cancelled if the task is cancelled,
        /// otherwise Failure.
        /// </summary>
        protected override void OnCompleted (SyncCompletedEventArgs e) {
            SyncItemCompletedHandler itemCompleted = this.itemCompleted;
            if (itemCompleted != null) {
                SyncResult sr = SyncResult.Unknown;
                if (isSuccess) {
                    sr = SyncResult.Success;
                }
                else {
                    if (IsCancelled) {
                        sr = SyncResult.Cancelled;
                    }
                    else {
                        sr = SyncResult.Failure;
                    }
                }
                SyncItemCompletedEventArgs args = 
                    new SyncItemCompletedEventArgs(null, null, sr, 0, string.Empty, SyncItemAction.None);
                itemCompleted(null, args);
            }
            base.OnCompleted(e);
        }

        public bool IsSuccess {
            get { return isSuccess; }
            protected set { isSuccess = value; }
        }
        private SyncItemCompletedHandler itemCompleted;
        /// <summary>
        /// Separate from AsyncTask's field of the same name; starts true.
        /// </summary>
        protected bool isSuccess = true;
    }

    public class MultiAsyncTask : AsyncTask, IMultiAsyncTask
    {
        /// <summary>
        /// The handler goes only to the base; the extra allComplete1 handler stays unset with this
        /// constructor.
        /// </summary>
        public MultiAsyncTask (SyncCompletedHandler allComplete1, object userState) : base (allComplete1, userState){
            tasks = new Queue<IAsyncTask>();
        }

        /// <summary>
        /// allComplete2 goes to the base, allComplete1 is invoked first from OnCompleted, and
        /// itemCompleted receives each item's result.
        /// </summary>
        public MultiAsyncTask (SyncCompletedHandler allComplete1, SyncCompletedHandler allComplete2, 
            SyncItemCompletedHandler itemCompleted, object userState) : base(allComplete2, userState){
            this.allComplete1 = allComplete1;
            this.itemCompleted = itemCompleted;
            tasks = new Queue<IAsyncTask>();
        }

        /// <summary>
        /// Null tasks are ignored; tasks added while OnWork is running are picked up, because the
        /// loop runs until the queue is empty.
        /// </summary>
        public void Add (IAsyncTask task) {
            if (task != null) {
                tasks.Enqueue(task);
            }
        }

        /// <summary>
        /// Tasks run one at a time in queue order. Each AsyncTask is run with this task's current
        /// success, cancellation and error state seeded into it; other tasks are waited on. Any
        /// task that fails makes the whole result false. An exception is logged and the loop goes
        /// on to the next task. taskCount grows when more tasks are processed than were queued at
        /// the start, keeping the progress divisor at least the processed count.
        /// </summary>
        protected override bool OnWork(object workUserState) {
            taskCount = tasks.Count;
            procCount = 0;
            while (tasks.Count != 0) {
                try {
                    IAsyncTask task = tasks.Dequeue();
                    task.ProgressChanged += new ProgressChangedEventHandler(OnTaskProgressChanged);
                    AsyncTask asyncTask = task as AsyncTask;
                    if (asyncTask != null) {
                        switch (0) {
                            default:
                                asyncTask.Completed += new SyncCompletedHandler(OnItemCompleted);
                                asyncTask.RunWithStatus(this.IsSuccess, this.IsCancelled, errorCode, errorText, error);
                                if (!asyncTask.IsSuccess) {
                                    IsSuccess = false;
                                }
                                break;
                        }
                    }
                    else {
                        if (!base.WaitTaskDone(task)) {
                            IsSuccess = false;
                        }
                    }
                }
                catch (Exception ex) {
                    Trace.WriteLine("MultiAsync Task Execute Error: " + ex.ToString());
                }
                procCount++;
                if (procCount > taskCount) {
                    taskCount = procCount;
                }
            }
            return IsSuccess;
        }

        /// <summary>
        /// Each task covers 100 / taskCount percent; for example, taskCount 4, procCount 1 and
        /// percent 50 give (100 + 50) / 4 = 37.
        /// </summary>
        private void OnTaskProgressChanged(object sender, ProgressChangedEventArgs e) {
            int percent = Math.Min(100, e.ProgressPercentage);
            int newPercent = ((procCount * 100) + percent) / taskCount;
            OnProgress(newPercent);
        }

        protected override void OnCompleted(SyncCompletedEventArgs e) {
            SyncCompletedHandler allComplete = allComplete1;
            if (allComplete != null) {
                allComplete(this, e);
            }
            base.OnCompleted(e);
        }

        /// <summary>
        /// Repackages a queued task's completion as an item result with action None, keeping its
        /// user state, object, result and error.
        /// </summary>
        protected void OnItemCompleted (object sender, SyncCompletedEventArgs e) {
            SyncItemCompletedHandler itemCompleted = this.itemCompleted;
            if (itemCompleted != null) {
                SyncItemCompletedEventArgs args =
                    new SyncItemCompletedEventArgs(e.UserState, e.SyncObject,
                    e.Result, e.ErrorCode, e.ErrorText, SyncItemAction.None);
                itemCompleted(sender, args);
            }
        }
        private int taskCount;
        private int procCount;
        private Queue<IAsyncTask> tasks;
        private SyncCompletedHandler allComplete1;
        private SyncItemCompletedHandler itemCompleted;

        /// <summary>
        /// Returns a copy of the tasks not yet dequeued, so it shrinks as OnWork proceeds.
        /// </summary>
        public IAsyncTask[] Tasks {
            get { return tasks.ToArray(); }
        }
}
}
