/*
 * Runs one unit of work as a task that a TaskManager schedules, with a state machine over None,
 * Waiting, Running, Paused, Stopped, Failed, Cancelled and Finished, and lets callers wait on it,
 * save it to XML and watch it through events. Start moves the task to Waiting and asks the owning
 * manager to schedule it. DoScheduleStart then raises Started and calls RunWork, either on the
 * thread pool or inline, and RunWork runs Initialize once followed by the subclass's OnWork.
 * Pause, Stop, Cancel and Failed record a requested state, keeping the prior state in
 * overrideRequestedState. The worker reads that request through progress reports, and DoCompleted
 * turns it into the final state. Completion raises Completed, notifies the manager, signals the
 * wait handle and may detach and dispose the task.
 */
using System;
using System.Xml;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace MobileTrans
{
    /// <summary>
    /// Subclasses supply the work in OnWork. The class also serves as its own IAsyncResult, so
    /// callers can block on AsyncWaitHandle or WaitDone until DoCompleted or Cancel calls Complete.
    /// </summary>
    public abstract class TaskItem : IDisposable, ITaskSerializable, IAsyncTask, IAsyncResult
    {
        /// <summary>
        /// Load and Save reject any element whose name differs from this, returning false without
        /// reading or writing attributes.
        /// </summary>
        public const string XmlNodeName = "Task";
        /// <summary>
        /// Save writes the concrete type's full name under this attribute, so a reader of the XML
        /// can tell which subclass to create.
        /// </summary>
        public const string ClassAttrName = "ClassName";

        /// <summary>
        /// The manager set by Host. It is cleared on UnHost or OnCompleted only when no work is
        /// running, so a running task keeps reporting to its manager.
        /// </summary>
        private TaskManager taskManager;
        private int taskID;
        /// <summary>
        /// True between Host and UnHost. While it is true, a second Host call is ignored.
        /// </summary>
        private bool hosted;
        /// <summary>
        /// True from the start of RunWork (and OnStarted) until OnCompleted. Dispose, UnHost and
        /// Cancel check it to avoid tearing down a task whose worker is still running.
        /// </summary>
        private bool working = false;
        /// <summary>
        /// Set by DoCompleted and Complete, and cleared again by Start and RunWork. It drives
        /// IsCompleted and whether the wait handle starts signalled.
        /// </summary>
        private bool completed;

        /// <summary>
        /// Shared counter for task IDs. Load raises it to any larger loaded ID, so IDs handed out
        /// later stay above every loaded one.
        /// </summary>
        private static int MaxTaskID;

        private string name, taskType;

        public TaskItem()
        {
            // Only the parameterless and name/type constructors draw a new ID. The XmlElement
            // constructor takes its ID from the node instead.
            this.taskID = GetTaskID();
        }

        public TaskItem(string name, string taskType)
            : this()
        {
            this.name = name;
            this.taskType = taskType;
        }

        public TaskItem(XmlElement node)
        {
            // It does not chain to this(), so no fresh ID is drawn and every field comes from the
            // node. A node with the wrong name returns false here and leaves the fields at their
            // defaults.
            this.Load(node);
        }

        public TaskManager Owner
        {
            get { return taskManager; }
        }

        public int Index
        {
            // Position in the owner's Tasks list, or -1 when the task has no manager.
            get { return taskManager != null ? taskManager.Tasks.IndexOf(this) : -1; }
        }

        public int Id
        {
            get { return taskID; }
        }

        public string Name
        {
            get { return this.name == null ? string.Empty : this.name; }
            // NameChanged is raised only when the value actually changes. Setting the same string
            // again is silent.
            set
            {
                if (value != this.name)
                {
                    this.name = value;
                    this.OnNameChanged(new TaskEventArgs(this));
                }
            }
        }

        public string TaskType
        {
            get { return taskType; }
            protected set { taskType = value; }
        }

        public virtual bool CanPause
        {
            get
            {
                // Only a Waiting task reports that it can pause. Pause itself also accepts
                // Running, so subclasses may widen this check.
                switch (State)
                {
                    case TaskState.Waiting:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public TaskState State
        {
            get { return state; }
            // Private setter, so every transition goes through RequestToState, the run path or
            // Cancel. StateChanged carries the prior and new state and also reaches the manager,
            // and StateTextChanged always follows it.
            private set
            {
                if (value != state)
                {
                    TaskState priorState = state;
                    state = value;
                    this.OnStateChanged(new TaskStateChangedEventArgs(this, priorState, value));
                    this.OnStateTextChanged(new TaskEventArgs(this));
                }
            }
        }

        public TaskState RequestedState
        {
            get { return requestedState; }
            // Assigning here does not simply store the value. RequestToState decides whether the
            // request is allowed from the current state and whether State changes at once.
            set
            {
                RequestToState(value);
            }
        }

        /// <summary>
        /// When true, a Finished task is detached from its manager in OnCompleted. Cancelled tasks
        /// are detached regardless of this flag.
        /// </summary>
        bool _RemoveOnCompleted = true;
        protected bool RemoveOnCompleted
        {
            get { return _RemoveOnCompleted; }
            set { _RemoveOnCompleted = value; }
        }

        public virtual string StateText
        {
            get
            {
                // Text restored by Load, or set by a subclass, takes priority over the state-based
                // default. Start clears it.
                if (!string.IsNullOrEmpty(saveStateText))
                    return saveStateText;

                switch (state)
                {
                    case TaskState.None:
                        return string.Empty;
                    case TaskState.Waiting:
                        return "Waiting";
                    case TaskState.Running:
                        return "Backing up";
                    case TaskState.Paused:
                        return "Paused";
                    case TaskState.Stopped:
                        return "Stopped";
                    case TaskState.Failed:
                        return "Backup error";
                    case TaskState.Cancelled:
                        return "Cancelled";
                    case TaskState.Finished:
                        return "Done";
                    default:
                        return "Idle";
                }
            }
        }


        /// <summary>
        /// Holds text that replaces the default StateText, for example the text saved with the task
        /// and read back by Load.
        /// </summary>
        protected string saveStateText;
        protected string errorText;
        public string ErrorText
        {
            get { return errorText; }
        }

        public bool IsRunning
        {
            get { return state == TaskState.Running; }
        }

        public bool IsRunningOrPaused
        {
            get
            {
                switch (state)
                {
                    case TaskState.Running:
                    case TaskState.Paused:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsCancelled
        {
            // Counts the request as well as the state, so this turns true as soon as a cancel is
            // requested, before the worker has ended.
            get { return state == TaskState.Cancelled || requestedState == TaskState.Cancelled; }
        }

        public bool IsFailed
        {
            get { return State == TaskState.Failed || requestedState == TaskState.Failed; }
        }

        public bool IsStopped
        {
            get { return State == TaskState.Stopped || requestedState == TaskState.Stopped; }
        }

        public bool IsWorking
        {
            get { return working; ; }
        }

        /// <summary>
        /// True only while work runs and no request is pending other than None or Running. A
        /// Paused, Stopped, Failed or Cancelled request makes it false.
        /// </summary>
        public bool IsWorkingWell
        {
            get
            {
                if (working && (requestedState == TaskState.None || requestedState == TaskState.Running))
                    return true;

                return false;
            }
        }

        private int progressPercentage;
        public int ProgressPercentage
        {
            get { return progressPercentage; }
            protected set { progressPercentage = value; }
        }

        public bool CountWorking
        {
            // Not read anywhere in this class. It is kept for the manager or subclasses to decide
            // whether the task counts as working.
            get { return countWorking; }
            protected set { countWorking = value; }
        }

        private bool countWorking = true;

        #region ITaskAsync 成员

        public object Tag
        {
            get;
            set;
        }

        object lockThis = new object();
        public object SyncRoot
        {
            get { return lockThis; }
        }

        private bool hasSaved;

        public bool Saved
        {
            get { return hasSaved; }
        }

        private bool _disposed;

        private ManualResetEvent _waitHandle;
        public System.Threading.WaitHandle AsyncWaitHandle
        {
            // The handle is created lazily, with the null check repeated inside the lock. Complete
            // takes the same lock, so completion cannot slip in between creating the handle and
            // checking completed.
            get
            {
                if (_waitHandle == null)
                {
                    lock (lockThis)
                    {
                        //里面在加一次锁是为了确保一定有一个非空的waitHandle
                        if (_waitHandle == null)
                        {
                            // If the task already completed before anyone asked for the handle,
                            // the handle starts signalled, so WaitOne returns immediately instead
                            // of blocking forever.
                            _waitHandle = new ManualResetEvent(false);

                            //如果抢先调用了AsyncWaitHandle，则需要考虑执行完成的情况
                            if (completed)
                                _waitHandle.Set();
                        }
                    }
                }

                return _waitHandle;
            }
        }

        public bool IsCompleted
        {
            get { return completed; }
        }

        public bool IsSuccessCompleted
        {
            get { return completed && state == TaskState.Finished; }
        }

        public bool CompletedSynchronously
        {
            get { return completed && this.Synchronous; }
        }

        public bool Synchronous
        {
            get { return this.execMode == TaskExecuteMode.Synchronous; }
        }

        public object AsyncState
        {
            // There is no user state object. Tag is the slot for caller data.
            get { return null; }
        }
        #endregion

        ~TaskItem()
        {
            // The finalizer calls Dispose(false), which may still remove the task from its
            // manager's list when the task is not working.
            this.Dispose(false);
            _disposed = true;
        }

        public void Dispose()
        {
            // The _disposed guard makes repeated Dispose calls do nothing after the first.
            if (!_disposed)
            {
                _disposed = true;
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // A task whose worker is still running stays in the manager's list. Otherwise the task
            // removes itself from its owner's Tasks.
            if (!working)
            {
                TaskManager tm = taskManager;
                if (tm != null)
                {
                    tm.Tasks.Remove(this);
                }
            }
        }

        static int GetTaskID()
        {
            // Not synchronized, so IDs are unique only when tasks are created on one thread at a
            // time.
            TaskItem.MaxTaskID++;
            return TaskItem.MaxTaskID;
        }

        internal void AttachOwner(TaskManager taskManager)
        {
            this.Host(taskManager);
        }

        internal void DetachOwner()
        {
            this.UnHost();
        }

        internal void RaiseStateNotifications()
        {
            // Re-raises both notifications with the prior and new state equal, so listeners can
            // refresh from the current state without a transition.
            OnStateChanged(new TaskStateChangedEventArgs(this, State, State));
            OnStateTextChanged(new TaskEventArgs(this));
        }

        internal void RunWork(object args)
        {
            // Runs either on a pool thread or inline, depending on execMode. It marks the task as
            // working before anything else so that Cancel and UnHost leave it alone.
            this.completed = false;
            this.working = true;
            try
            {
                // A task loaded or rescheduled in the Finished state skips the work and goes
                // straight to DoCompleted, which can still raise Completed.
                if (this.State != TaskState.Finished)
                {
                    // A task starting from zero reports 0% first, so listeners see the bar reset.
                    if (this.progressPercentage == 0)
                    {
                        this.OnProgressChanged(new CancelableTaskProgressChangedEventArgs(this.progressPercentage, null));
                    }
                    // Initialize runs only on the first run of this instance, not on a resume or
                    // restart.
                    if (!this.initialized)
                    {
                        this.initialized = true;
                        this.Initialize(args);
                    }
                    this.OnWork(args);
                }
            }
            catch (Exception)
            {
                // Any exception from the work marks the task Failed. The finally block still runs
                // completion.
                this.State = TaskState.Failed;
                // This return does not skip the finally block, so DoCompleted still runs and the
                // Failed state is passed to Completed.
                return;
            }
            finally
            {
                // Exceptions from completion handlers are swallowed here, so they never escape to
                // the pool thread or to the synchronous caller.
                try
                {
                    // Completion runs here in both asynchronous and synchronous mode.
                    this.DoCompleted(args);
                }
                catch (Exception)
                {

                }
            }
        }

        protected virtual void DoCompleted(object args)
        {
            // A pending terminal request wins. For example, after Stop during Running,
            // requestedState is Stopped while State is still Running, and here State becomes
            // Stopped.
            switch (this.requestedState)
            {
                case TaskState.Finished:
                case TaskState.Failed:
                case TaskState.Cancelled:
                case TaskState.Stopped:
                    State = this.requestedState;
                    break;
            }
            // The saved pre-pause state is dropped once the run ends, so RestartResume has nothing
            // to restart.
            this.overrideRequestedState = TaskState.None;

            // Any state still active after the worker returns means the work ended normally, so it
            // is treated as Finished.
            if (this.State == TaskState.Running
                || this.State == TaskState.Waiting
                || this.State == TaskState.Paused)
                State = TaskState.Finished;

            // A Finished task always reports 100%. For example, work that stopped reporting at 80
            // gets one final report of 100.
            if (this.State == TaskState.Finished && this.progressPercentage < 100)
                this.OnProgressChanged(new CancelableTaskProgressChangedEventArgs(100, null));

            this.completed = true;

            TaskCompletedEventArgs te = new TaskCompletedEventArgs(this, this.State);
            this.OnCompleted(te);
            // Complete sets completed again under the lock and signals the handle only after
            // Completed handlers and the manager have run.
            this.Complete();
        }

        /// <summary>
        /// Used both by DoCompleted and by Cancel when no worker is running, so waiters are
        /// released in either case.
        /// </summary>
        protected void Complete()
        {
            lock (lockThis)
            {
                this.completed = true;
                if (_waitHandle != null)
                {
                    _waitHandle.Set();
                }
            }
        }

        bool ITaskSerializable.Load(XmlElement parentNode)
        {
            return this.Load(parentNode);
        }

        bool ITaskSerializable.Save(XmlElement parentNode)
        {
            return this.Save(parentNode);
        }

        /// <summary>
        /// A task started while it had no owner is already Waiting, so it is scheduled as soon as
        /// it is attached.
        /// </summary>
        protected virtual void Host(TaskManager taskManager)
        {
            if (!this.hosted)
            {
                this.taskManager = taskManager;
                this.hosted = true;

                if (this.state == TaskState.Waiting && taskManager != null)
                    taskManager.DoSchedule(this, TaskScheduleReason.TaskRequest);
            }
        }

        protected virtual void UnHost()
        {
            // While a worker is still running, the task only stops being hosted. OnCompleted later
            // sees that and disposes it.
            this.hosted = false;
            if (!this.working)
            {
                // Dispose removes the task from taskManager.Tasks. That is why taskManager is
                // cleared only afterwards.
                this.Dispose();
                this.taskManager = null;
            }
        }

        public virtual void Start(TaskExecuteMode execMode, object args)
        {
            // Only idle or ended states start a new run. A Cancelled task is removed instead, and
            // a Paused task is rescheduled without resetting its arguments.
            switch (this.State)
            {
                case TaskState.None:
                case TaskState.Waiting:
                case TaskState.Stopped:
                case TaskState.Failed:
                    this.saveStateText = null;
                    this.completed = false;
                    // Reset makes earlier waiters on this handle block again until the new run
                    // completes.
                    if (_waitHandle != null)
                        _waitHandle.Reset();

                    // Clearing the request drops any stale Stop, Fail or Cancel left from the
                    // previous run.
                    this.requestedState = TaskState.None;
                    this.execMode = execMode;
                    this.argument = args;
                    this.StartTask();
                    break;
                case TaskState.Cancelled:
                    this.Remove();
                    break;
                case TaskState.Paused:
                    this.StartTask();
                    break;
                default:
                    break;
            }
        }

        private void StartTask()
        {
            // Progress is zeroed on every start, including a resume from Paused, and the manager
            // decides when DoScheduleStart runs.
            this.State = TaskState.Waiting;
            if (this.progressPercentage != 0)
            {
                this.progressPercentage = 0;
                this.OnProgressChanged(new CancelableTaskProgressChangedEventArgs(this.progressPercentage, null));
            }
            if (this.taskManager != null)
                this.taskManager.DoSchedule(this, TaskScheduleReason.TaskRequest);
        }

        public void Start(object args)
        {
            Start(TaskExecuteMode.Asynchronous, args);
        }

        public void Start()
        {
            Start(TaskExecuteMode.Asynchronous, null);
        }

        public virtual void DoScheduleStart()
        {
            switch (this.State)
            {
                // A Waiting task with a live worker is one that was paused and rescheduled, so it
                // is resumed rather than given a second RunWork.
                case TaskState.Waiting:
                case TaskState.Finished:
                    if (this.working)
                    {
                        this.Resume();
                    }
                    else
                    {
                        // A Finished task skips Started and the move to Running, so its RunWork
                        // goes straight to completion.
                        if (this.State != TaskState.Finished)
                            this.OnStarted(new TaskEventArgs(this));

                        // Synchronous mode runs the whole work on the caller's thread before
                        // returning.
                        if (this.execMode == TaskExecuteMode.Asynchronous)
                            ThreadPool.QueueUserWorkItem(new WaitCallback(this.RunWork), this.argument);
                        else
                            this.RunWork(this.argument);
                    }
                    break;
                case TaskState.Paused:
                    this.Resume();
                    break;
            }
        }

        public void Restart()
        {
            // Re-runs with the mode and argument of the last Start. Active, Cancelled and Finished
            // tasks are left unchanged.
            switch (this.State)
            {
                case TaskState.None:
                case TaskState.Waiting:
                case TaskState.Stopped:
                case TaskState.Failed:
                    this.Start(this.execMode, this.argument);
                    break;
                case TaskState.Paused:
                    this.Resume();
                    break;
                default:
                    break;
            }
        }

        public virtual void Stop()
        {
            switch (this.State)
            {
                case TaskState.Waiting:
                case TaskState.Running:
                case TaskState.Paused:
                    // The pre-pause state is dropped, so RestartResume will not restart a task the
                    // user stopped.
                    this.overrideRequestedState = TaskState.None;
                    // From Waiting, or from a Paused task whose worker has ended, the state
                    // becomes Stopped at once. While a worker runs, State stays and DoCompleted
                    // applies Stopped at the end.
                    this.RequestedState = TaskState.Stopped;
                    break;
            }
        }

        public virtual void Pause()
        {
            switch (this.State)
            {
                case TaskState.Waiting:
                case TaskState.Running:

                    // The current Waiting or Running state is kept so that RestartResume, or a
                    // reload through Save and Load, knows the task was active before the pause.
                    this.overrideRequestedState = this.State;

                    // From Running this sets State to Paused at once. Progress events are then
                    // muted and OnProgressChanged reports Pause back to the worker.
                    this.RequestedState = TaskState.Paused;
                    break;
                default:
                    break;
            }
        }

        public virtual void RestartResume()
        {
            // Does nothing while a worker is running. It acts only on the state kept in
            // overrideRequestedState, which Pause records and Load restores.
            if (this.IsWorking)
                return;

            // For example, a task saved while Running is loaded as Stopped with an override of
            // Running, and Restart then starts it again from Stopped.
            switch (this.overrideRequestedState)
            {
                case TaskState.Waiting:
                    this.Restart();
                    break;

                case TaskState.Running:
                    this.Restart();
                    break;
                case TaskState.Finished:
                    this.DoScheduleStart();
                    break;
            }
        }

        public virtual void Resume()
        {
            switch (this.State)
            {
                case TaskState.Waiting:
                    // A paused worker that is still running is released by requesting Running.
                    // Because State is Waiting, RequestOverRideState sets State to Running
                    // directly.
                    if (this.working)
                    {
                        this.RequestedState = TaskState.Running;
                        this.overrideRequestedState = TaskState.None;
                    }
                    else
                    {
                        this.DoScheduleStart();
                    }
                    break;
                case TaskState.Paused:
                    // Goes back to Waiting and the manager. Its later DoScheduleStart sees the
                    // live worker and comes back here through the Waiting branch.
                    this.StartTask();
                    break;
                case TaskState.None:
                case TaskState.Stopped:
                case TaskState.Failed:
                    if (this.overrideRequestedState != TaskState.None)
                        this.Restart();
                    this.Restart();

                    break;
            }
        }

        public virtual void Failed()
        {
            switch (this.State)
            {
                case TaskState.Waiting:
                case TaskState.Running:
                case TaskState.Paused:
                    // A pending Cancel or Stop is not replaced by Failed. Ended states are
                    // ignored.
                    if (this.requestedState != TaskState.Cancelled
                        && this.requestedState != TaskState.Stopped)
                        this.RequestedState = TaskState.Failed;

                    break;
            }

        }

        public void Failed(Exception ex)
        {
            this.Failed();
            // The message is recorded even when the state did not change, so ErrorText may be set
            // on an ended task.
            if (!object.ReferenceEquals(ex, null))
                this.errorText = ex.Message;
        }

        public void Failed(string errorText)
        {
            this.Failed();
            // Stored unconditionally, null included.
            this.errorText = errorText;
        }

        public virtual void Cancel()
        {
            // The state before the request decides what follows, because RequestToState may
            // already have set State to Cancelled.
            TaskState curState = this.State;

            this.RequestedState = TaskState.Cancelled;

            switch (curState)
            {
                case TaskState.None:
                case TaskState.Waiting:
                    // For None and Waiting, RequestToState has already set State to Cancelled, so
                    // this assignment changes nothing and raises no events.
                    this.State = this.requestedState;
                    return;
                // Finished is not among the states RequestToState may cancel, so a finished task
                // stays Finished.
                case TaskState.Finished:
                    return;
                default:
                    break;
            }

            // With no worker to reach DoCompleted, completion is raised here. The Cancelled state
            // makes OnCompleted detach the task.
            if (!this.working || !this.hosted)
            {
                this.OnCompleted(new TaskCompletedEventArgs(this, TaskState.Cancelled));
                this.Complete();
            }
        }

        public virtual bool Remove()
        {
            // Removal from the manager's list is left to the manager. Without an owner, the task
            // disposes itself.
            if (this.taskManager != null)
            {
                this.taskManager.Tasks.Remove(this);
                return true;
            }
            else
            {
                Dispose();
                return false;
            }
        }

        public virtual bool Load(XmlElement node)
        {
            if (node.Name != XmlNodeName)
                return false;

            // The ID, Exec, State, ReqState, PriReqState and Progress attributes must be present
            // and parseable, or Parse throws.
            this.taskID = int.Parse(node.GetAttribute("ID"));
            if (this.taskID > TaskItem.MaxTaskID)
                TaskItem.MaxTaskID = this.taskID;

            this.name = node.GetAttribute("Name");

            this.taskType = node.GetAttribute("Type");

            this.execMode = (TaskExecuteMode)Enum.Parse(typeof(TaskExecuteMode), node.GetAttribute("Exec"));

            this.state = (TaskState)Enum.Parse(typeof(TaskState), node.GetAttribute("State"));
            // ReqState holds the state the task had when saved, so it becomes the override that
            // RestartResume acts on.
            this.overrideRequestedState = (TaskState)Enum.Parse(typeof(TaskState), node.GetAttribute("ReqState"));
            this.requestedState = (TaskState)Enum.Parse(typeof(TaskState), node.GetAttribute("PriReqState"));

            this.progressPercentage = int.Parse(node.GetAttribute("Progress"));

            this.saveStateText = node.GetAttribute("StateText");

            // The return value tells the caller whether the loaded task still has work left: false
            // for a finished one.
            return this.State != TaskState.Finished;
        }

        public virtual bool Save(XmlElement node)
        {
            if (node.Name != XmlNodeName)
                return false;

            node.SetAttribute(ClassAttrName, this.GetType().FullName);

            node.SetAttribute("ID", this.taskID.ToString());
            node.SetAttribute("Name", this.name);
            node.SetAttribute("Type", this.taskType);

            node.SetAttribute("Exec", this.execMode.ToString());

            // The raw state is written as ReqState, and a normalized copy is written as State, so
            // a reload never starts in an active state.
            TaskState trialState = this.state;

            node.SetAttribute("ReqState", trialState.ToString());
            // This is the displayed text at save time, state-based default included, and Load will
            // keep it as the override text.
            node.SetAttribute("StateText", this.StateText);

            switch (trialState)
            {
                case TaskState.Waiting:
                    // Waiting is saved as None and Running or Paused as Stopped. For example, a
                    // Running task saves State Stopped and ReqState Running.
                    trialState = TaskState.None;
                    break;

                case TaskState.Running:
                case TaskState.Paused:
                    trialState = TaskState.Stopped;
                    break;
            }

            node.SetAttribute("State", trialState.ToString());
            node.SetAttribute("PriReqState", this.requestedState.ToString());
            node.SetAttribute("Progress", this.progressPercentage.ToString());

            // Save marks the task saved but never clears this flag again.
            this.hasSaved = true;
            return true;
        }

        private void RequestOverRideState(TaskState overrideState)
        {
            // The request is stored first. Tasks without an active run take the new state at once.
            this.requestedState = overrideState;
            if (!this.IsRunningOrPaused)
            {
                this.State = overrideState;
                return;
            }

            // During Running or Paused, only Running, Paused and Waiting apply at once. Stopped
            // waits for DoCompleted to read requestedState.
            switch (overrideState)
            {
                case TaskState.Running:
                    this.State = overrideState;
                    break;
                case TaskState.Paused:
                    this.State = overrideState;
                    break;
                case TaskState.Waiting:
                    this.State = overrideState;
                    break;
            }
        }

        protected void RequestToState(TaskState newState)
        {
            // A request equal to the current state is ignored, and requestedState is left
            // unchanged.
            if (newState == this.State)
                return;

            switch (newState)
            {
                case TaskState.Cancelled:
                case TaskState.Failed:
                    // Cancel and Fail apply at once, setting both the request and the state, from
                    // any state except Failed, Cancelled and Finished.
                    if (this.state == TaskState.Stopped
                        || this.state == TaskState.None
                        || this.state == TaskState.Waiting
                        || this.state == TaskState.Running
                        || this.state == TaskState.Paused)
                    {
                        requestedState = newState;
                        this.State = newState;
                    }
                    break;
                case TaskState.Stopped:
                    // Stop is accepted only from Waiting, Running or Paused.
                    if (this.State == TaskState.Waiting || this.IsRunningOrPaused)
                        RequestOverRideState(newState);
                    break;
                case TaskState.Waiting:
                case TaskState.Running:

                    // Waiting and Running are applied from any state, so a Paused task with a live
                    // worker can go back to Running.
                    RequestOverRideState(newState);

                    break;
                case TaskState.Paused:
                    // Pause is accepted only from Running or Waiting.
                    if (this.State == TaskState.Running || this.State == TaskState.Waiting)
                        RequestOverRideState(newState);
                    break;
            }


        }

        private TaskState requestedState;
        /// <summary>
        /// The state a paused task had before the pause, or the pre-save state after Load. It is
        /// None otherwise.
        /// </summary>
        private TaskState overrideRequestedState;
        private TaskState state = TaskState.None;

        private bool initialized;

        private TaskExecuteMode execMode = TaskExecuteMode.Asynchronous;
        /// <summary>
        /// The argument passed to Start, kept so Restart and DoScheduleStart can pass it again to
        /// RunWork.
        /// </summary>
        private object argument;
        /// <summary>
        /// Called on the worker just before OnWork, on the first run only. The base version does
        /// nothing.
        /// </summary>
        protected virtual void Initialize(object args)
        {

        }


        protected virtual void OnStarted(TaskEventArgs e)
        {
            // Marks the task busy and Running before handlers run, so Started handlers already see
            // the new state.
            this.working = true;
            this.State = TaskState.Running;
            if (this.Started != null)
                this.Started(this, e);

            if (this.taskManager != null)
                this.taskManager.CountWorkingTask(e);
        }

        protected virtual void OnProgressChanged(CancelableTaskProgressChangedEventArgs e)
        {
            // The value is stored even while paused. Only the event is suppressed.
            this.progressPercentage = e.ProgressPercentage;

            if (this.state != TaskState.Paused)
                if (this.ProgressChanged != null)
                {
                    ProgressChanged(this, e);
                }
            // The flags are set on e after handlers run, so the caller that passed e can read back
            // whether to cancel or pause.
            e.Cancel = this.RequestedState == TaskState.Cancelled;
            e.Pause = this.RequestedState == TaskState.Paused;
        }

        public event ProgressChangedEventHandler ProgressChanged;

        protected virtual void OnStateChanged(TaskStateChangedEventArgs e)
        {
            if (this.StateChanged != null)
                this.StateChanged(this, e);

            if (this.taskManager != null)
                this.taskManager.RaiseTaskStateChanged(e);
        }

        public event TaskStateChangedEventHandler StateChanged;

        protected virtual void OnStateTextChanged(TaskEventArgs e)
        {
            if (this.StateTextChanged != null)
                this.StateTextChanged(this, e);
        }

        public event TaskEventHandler StateTextChanged;




        protected virtual void OnNameChanged(TaskEventArgs e)
        {
            if (this.NameChanged != null)
                this.NameChanged(this, e);
        }

        public event TaskEventHandler NameChanged;

        protected virtual void OnCompleted(TaskCompletedEventArgs e)
        {
            if (this.Completed != null)
                this.Completed(this, e);

            //执行完成，则不再继续处于工作状态
            this.working = false;

            if (this.taskManager != null)
                this.taskManager.HandleTaskCompleted(e);
        
            // Cancelled tasks, and Finished ones when RemoveOnCompleted is set, leave the manager.
            // A task already unhosted while it worked is disposed now.
            if (e.CompletedState == TaskState.Cancelled
                || (e.CompletedState == TaskState.Finished && this.RemoveOnCompleted))
            {
                this.UnHost();
            }
            else if (!this.hosted)
            {
                this.Dispose();
                this.taskManager = null;
            }
        }

        public event TaskEventHandler Started;

        public event TaskCompletedEventHandler Completed;

        /// <summary>
        /// 子类重写此方法，以执行任务的工作
        /// </summary>
        protected abstract void OnWork(object args);

        public bool WaitDone()
        {
            return this.WaitDone(-1);
        }

        /// <summary>
        /// A negative timeout such as -1 waits without limit. The result is true only when the task
        /// ended Finished, not when it failed, stopped or was cancelled.
        /// </summary>
        public virtual bool WaitDone(int millisecondsTimeout)
        {
            if (!this.IsCompleted)
            {
                WaitHandle wh = this.AsyncWaitHandle;
                wh.WaitOne(millisecondsTimeout, false);
            }
            return this.state == TaskState.Finished;
        }

        #region IAsyncTask (013's task contract, over this task's states and events)
        AsyncTaskState IAsyncTask.State
        {
            get
            {
                // Running and Paused both count as Working. Every ended state maps to End.
                switch (state)
                {
                    case TaskState.None: return AsyncTaskState.None;
                    case TaskState.Waiting: return AsyncTaskState.Waiting;
                    case TaskState.Running:
                    case TaskState.Paused: return AsyncTaskState.Working;
                    default: return AsyncTaskState.End;
                }
            }
        }

        bool IAsyncTask.CanContinue
        {
            get { return !IsCompleted && RequestedState != TaskState.Cancelled; }
        }

        IAsyncTaskCompletedEventArgs IAsyncTask.WaitResult(int millisecondsTimeout)
        {
            // Only a wait that ends with the task still incomplete is a timeout. A completed but
            // unsuccessful task returns a Failure or Cancelled status instead.
            if (!WaitDone(millisecondsTimeout) && !IsCompleted)
                throw new TimeoutException(Name);
            TaskCompletedStatus status = state == TaskState.Finished ? TaskCompletedStatus.Success
                : state == TaskState.Cancelled ? TaskCompletedStatus.Cancelled : TaskCompletedStatus.Failure;
            return new AsyncTaskCompletedEventArgs(this, null, null, status, 0, errorText, null);
        }

        event EventHandler IAsyncTaskEvents.StateChanged
        {
            // Handlers of the general contract are wrapped so they receive the task's own
            // StateChanged calls.
            add { StateChanged += new TaskStateChangedEventHandler(value); }
            remove { StateChanged -= new TaskStateChangedEventHandler(value); }
        }

        // A task item reports its end through Completed (TaskCompletedEventHandler) and its steps
        // through its own events: these of 013's contract are never raised.
        event SyncCompletedHandler ISyncTaskEvents.Completed { add { } remove { } }
        event IAsyncTaskCompletedEventHandler IAsyncTaskEvents.AsyncCompleted { add { } remove { } }
        event IProgressChangedEventHandler IAsyncTaskEvents.AsyncProgressChanged { add { } remove { } }
        event EventHandler IAsyncTaskEvents.Canceling { add { } remove { } }
        event IAsyncTaskStepEventHandler IAsyncTaskEvents.StepChanged { add { } remove { } }
        #endregion
    }
}
