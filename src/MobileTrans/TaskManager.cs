/*
 * Defines the event argument types passed between tasks and the manager, plus one shared
 * TaskManager that owns the task collection, the scheduler chain and saving to an XML file. Task
 * items report changes through the internal Raise and Handle methods. Each handler notifies
 * subscribers, raises ActiveTaskCountChanged and asks the schedulers to react; adds, removals and
 * completions also rewrite the task file. LoadFromXml records the file path that Save writes to
 * later, and it rebuilds each task through that type's XmlElement constructor, which it caches by
 * the TaskType name. While scheduling is suspended, DoSchedule returns without consulting any
 * scheduler.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using IO = System.IO;

namespace MobileTrans {
    /// <summary>
    /// Carries the item together with its state before and after the change; the values are fixed
    /// at construction.
    /// </summary>
    public class TaskStateChangedEventArgs : EventArgs
    {
        private TaskItem item;
        private TaskState oldState;
        private TaskState newState;

        public TaskStateChangedEventArgs(TaskItem item,TaskState oldState,TaskState newState)
        {
            this.item = item;
            this.oldState = oldState;
            this.newState = newState;
        }

        public TaskItem Item
        {
            get { return item; }
        }

        public TaskState OldState
        {
            get { return oldState; }
        }

        public TaskState NewState
        {
            get { return newState; }
        }
    }

    public class TaskEventArgs : EventArgs
    {
        private TaskItem item;
        public TaskEventArgs(TaskItem item)
        {
            this.item = item;
        }

        public TaskItem TaskItem
        {
            get { return item; }
        }
    }

    /// <summary>
    /// Tag is the only settable member and starts null; the item and completed state are fixed at
    /// construction.
    /// </summary>
    public class TaskCompletedEventArgs : EventArgs
    {
        private TaskItem taskItem;
        private TaskState completedState;
        private object tag;

        public TaskCompletedEventArgs(TaskItem taskItem, TaskState completedState)
        {
            this.taskItem = taskItem;
            this.completedState = completedState;
        }

        public TaskItem TaskItem
        {
            get
            {
                return taskItem;
            }
        }

        public TaskState CompletedState
        {
            get
            {
                return completedState;
            }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
    }

    /// <summary>
    /// Cancel and Pause both start false and can be set by handlers of the progress event.
    /// </summary>
    public class CancelableTaskProgressChangedEventArgs : System.ComponentModel.ProgressChangedEventArgs
    {
        private bool cancel;
        private bool pause;

        public CancelableTaskProgressChangedEventArgs(int progressPercentage, object userState)
            : base(progressPercentage, userState)
        {
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        public bool Pause
        {
            get { return pause; }
            set { pause = value; }
        }
    }

    /// <summary>
    /// The TaskType parameter lets handlers receive the concrete task class without casting.
    /// </summary>
    public class TaskStepChangedEventArgs<TaskType, TaskStepType> : EventArgs
        where TaskType : TaskItem
    {
        public TaskStepChangedEventArgs(TaskType taskItem,TaskStepType oldState, TaskStepType newStep)
        {
            this.TaskItem = taskItem;
            this.OldStep = oldState;
            this.NewStep = newStep;
        }

        public TaskType TaskItem{
            get; 
            private set;
        }

        public TaskStepType OldStep
        {
            get;
            private set;
        }
        public TaskStepType NewStep
        {
            get;
            private set;
        }
    }

    public class TaskManager
    {
        public const string RootNodeName = "TaskManagement";
        public const string TasksNodeName = "Tasks";

        /// <summary>
        /// The single shared instance; the private constructor stops any other instance from being
        /// created.
        /// </summary>
        public static readonly TaskManager Instance = new TaskManager();

        private TaskCollection tasks;
        private TaskStateChangedEventHandler taskStateChanged;
        private TaskListEventHandler taskAdded;
        private TaskListEventHandler taskRemoved;
        private TaskCompletedEventHandler taskCompleted;
        private EventHandler activeTaskCountChanged;
        private List<TaskScheduler> schedulers;
        /// <summary>
        /// Maps a TaskType attribute string to that type's XmlElement constructor. It is static and
        /// is filled by LoadFromXml the first time each name resolves.
        /// </summary>
        private static Dictionary<string,ConstructorInfo> constructors = new Dictionary<string,ConstructorInfo>();
        /// <summary>
        /// Raised by CountWorkingTask only for items with CountWorking set, and lowered by
        /// HandleTaskCompleted on every completion; WorkingTaskCount returns it.
        /// </summary>
        private int activeTaskCount;
        private bool isSuspendSchedule;
        /// <summary>
        /// Set by LoadFromXml even when the file does not exist yet, so Save creates the file on
        /// the next add, removal or completion.
        /// </summary>
        private string taskFilePath;
        /// <summary>
        /// True only while LoadFromXml runs; it stops OnTaskAdded from rewriting the file once per
        /// item being loaded.
        /// </summary>
        private bool loading;
        /// <summary>
        /// Set by StopAllTask. While it is true, adds, removals and completions no longer rewrite
        /// the task file.
        /// </summary>
        private bool isAppExited = false;

        private TaskManager()
        {
            tasks = new TaskCollection(this);
            schedulers = new List<TaskScheduler>();
        }

        public bool Loading
        {
            get { return loading; }
        }

        public int WorkingTaskCount
        {
            get { return activeTaskCount; }
        }

        public TaskCollection Tasks
        {
            get { return tasks; }
        }

        public event TaskListEventHandler TaskAdded
        {
            add
            {
                taskAdded += value;
            }
            remove
            {
                taskAdded -= value;
            }
        }

        public event TaskListEventHandler TaskRemoved
        {
            add
            {
                taskRemoved += value;
            }
            remove
            {
                taskRemoved -= value;
            }
        }

        public event TaskStateChangedEventHandler TaskStateChanged
        {
            add
            {
                taskStateChanged += value;
            }
            remove
            {
                taskStateChanged -= value;
            }
        }

        public event TaskCompletedEventHandler TaskCompleted
        {
            add
            {
                taskCompleted += value;
            }
            remove
            {
                taskCompleted -= value;
            }
        }

        public event EventHandler ActiveTaskCountChanged
        {
            add
            {
                activeTaskCountChanged += value;
            }
            remove
            {
                activeTaskCountChanged -= value;
            }
        }

        /// <summary>
        /// Returns false when LoadFromXml has not set a path or when writing throws; the exception
        /// is swallowed so the event handlers that call this keep running.
        /// </summary>
        public bool Save()
        {
            if( !string.IsNullOrEmpty(taskFilePath) )
            {
                try
                {
                    return SaveToXml(taskFilePath);
                }catch(Exception)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the whole document while holding the collection's read lock so the list cannot
        /// change during enumeration. An item whose Save returns false is left out. Exceptions from
        /// writing propagate after finally has released the lock.
        /// </summary>
        public bool SaveToXml(string filename)
        {
            tasks.BeginRead();
            try
            {
                // Prepare xml.
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement(RootNodeName);
                doc.AppendChild(root);
                // This local shadows the field, so the collection below is reached through
                // this.tasks.
                XmlElement tasks = doc.CreateElement(TasksNodeName);
                root.AppendChild(tasks);

                foreach(TaskItem taskItem in this.tasks)
                {
                    XmlElement itemNode = doc.CreateElement(TaskItem.XmlNodeName);
                    if( taskItem.Save(itemNode) )
                    {
                        tasks.AppendChild(itemNode);
                    }
                }

                // Finally, write into the file.
                lock(this)
                {
                    // Locking on the manager serializes concurrent writes coming from different
                    // threads.
                    doc.Save(filename);
                }
            }
            finally
            {
                this.tasks.EndRead();
            }

            return true;
        }

        /// <summary>
        /// Matches child names case-insensitively and returns the first match, or null when no
        /// child matches.
        /// </summary>
        internal static XmlNode FindChildNode(XmlElement parent, string name)
        {
            foreach( XmlNode node in parent.ChildNodes )
            {
                if( string.Compare(node.Name, name, true) == 0 )
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when the root name matches, even if there is no Tasks node or no item was
        /// created. Returns false when the file is missing, the root differs or the XML is
        /// malformed. Other exceptions, such as one thrown by a task constructor, propagate, and
        /// loading is still reset.
        /// </summary>
        public bool LoadFromXml(string filename)
        {
            try
            {
                loading = true;
                taskFilePath = filename;
                if( IO.File.Exists(filename) )
                {
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops XmlDocument from fetching external resources such as
                    // DTDs while loading.
                    doc.XmlResolver = null;
                    doc.Load(filename);
                    XmlElement root = doc.DocumentElement;
                    if( root.Name != RootNodeName )
                    {
                        return false;
                    }
                    XmlNode tasksNode = FindChildNode(root, TasksNodeName);
                    if( tasksNode != null )
                    {
                        // Holds the write lock across the whole batch, so readers see either none
                        // or all of the loaded items.
                        tasks.BeginWrite();
                        try
                        {
                            foreach( XmlNode node in tasksNode.ChildNodes )
                            {
                                if( node.NodeType == XmlNodeType.Element )
                                {
                                    XmlElement itemNode = (XmlElement)node;
                                    string typeName = itemNode.GetAttribute("TaskType");
                                    // An element without a TaskType is skipped silently, as is a
                                    // name that resolves to no type or to a type with no public
                                    // XmlElement constructor.
                                    if( !string.IsNullOrEmpty(typeName) )
                                    {
                                        ConstructorInfo constructor;
                                        if( constructors.TryGetValue(typeName, out constructor) )
                                        {
                                            TaskItem item = (TaskItem)constructor.Invoke(new object[] { itemNode });
                                            // Finished tasks are dropped while loading, so they do
                                            // not carry over into the next run.
                                            if( item.State != TaskState.Finished )
                                            {
                                                tasks.Add(item);
                                            }
                                        }
                                        else
                                        {
                                            // Type.GetType with an unqualified name searches only
                                            // the calling assembly and the core library. The
                                            // fallbacks below also try the assembly that called
                                            // LoadFromXml and the entry assembly.
                                            Type taskType = Type.GetType(typeName);
                                            if( taskType == null )
                                            {
                                                taskType = Assembly.GetCallingAssembly().GetType(typeName);
                                            }
                                            if( taskType == null )
                                            {
                                                taskType = Assembly.GetEntryAssembly().GetType(typeName);
                                            }
                                            if( taskType != null )
                                            {
                                                constructor = taskType.GetConstructor(new Type[] { typeof(XmlElement) });
                                                if( constructor != null )
                                                {
                                                    // Only successful lookups are cached; a name that
                                                    // fails is searched for again on every load.
                                                    constructors.Add(typeName, constructor);
                                                    TaskItem item = (TaskItem)constructor.Invoke(new object[] { itemNode });
                                                    if( item.State != TaskState.Finished )
                                                    {
                                                        tasks.Add(item);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            tasks.EndWrite();
                        }
                    }
                    return true;
                }
                return false;
            }catch(XmlException)
            {
                return false;
            }
            finally
            {
                loading = false;
            }
        }
        
        /// <summary>
        /// Suspending is not counted: one ResumeSchedule re-enables scheduling however many times
        /// this was called.
        /// </summary>
        public void SuspendSchedule()
        {
            isSuspendSchedule = true;
        }

        public void ResumeSchedule()
        {
            ResumeSchedule(true);
        }

        /// <summary>
        /// A SchedulePolicyChange pass with no item runs only when scheduling was actually
        /// suspended and performSchedule is true.
        /// </summary>
        public void ResumeSchedule(bool performSchedule)
        {
            if( isSuspendSchedule )
            {
                isSuspendSchedule = false;
                if( performSchedule )
                {
                    DoSchedule(new TaskScheduleEventArgs(null, TaskScheduleReason.SchedulePolicyChange));
                }
            }
        }

        /// <summary>
        /// Schedulers are consulted in the order they were added, so an earlier one can handle an
        /// event before later ones see it.
        /// </summary>
        public void AddScheduler(TaskScheduler scheduler)
        {
            scheduler.SetTaskManager(this);
            schedulers.Add(scheduler);
        }

        public void RemoveScheduler(TaskScheduler scheduler)
        {
            scheduler.ClearTaskManager();
            bool success = schedulers.Remove(scheduler);
        }

        public void DoSchedule(TaskItem taskItem, TaskScheduleReason reason)
        {
            TaskScheduleEventArgs e = new TaskScheduleEventArgs(taskItem, reason);
            DoSchedule(e);
        }

        /// <summary>
        /// Each scheduler runs in turn until one sets Handled. If none handles a StartNextTask
        /// request, the item starts itself through DoScheduleStart, so that reason needs a non-null
        /// item. Other reasons that go unhandled are dropped.
        /// </summary>
        public void DoSchedule(TaskScheduleEventArgs e)
        {
            if( isSuspendSchedule )
            {
                // suspended.
                return;
            }
            foreach( TaskScheduler scheduler in schedulers )
            {
                scheduler.InvokeOnSchedule(e);
                if( e.Handled )
                {
                    break;
                }
            }

            if( !e.Handled )
            {
                if( e.Reason == TaskScheduleReason.StartNextTask )
                {
                    e.TaskItem.DoScheduleStart();
                }
            }
        }

        /// <summary>
        /// Clear the finished tasks.
        /// </summary>
        public void ClearFinishedTask()
        {
            tasks.BeginWrite();
            try
            {
                // Walking backwards keeps RemoveAt from shifting items not yet visited. For
                // example, with three items where indexes 0 and 2 are finished, index 2 is removed
                // first and index 0 is still valid afterwards.
                for( int lp = tasks.Count - 1; lp >= 0; lp-- )
                {
                    TaskItem item = tasks[lp];
                    if( item.State == TaskState.Finished )
                    {
                        tasks.RemoveAt(lp);
                    }
                }
            }
            finally
            {
                tasks.EndWrite();
            }
        }

        /// <summary>
        /// Uses the same backward removal as ClearFinishedTask, but tests IsCancelled instead of
        /// the Finished state.
        /// </summary>
        void ClearCanceledTask()
        {
            tasks.BeginWrite();
            try
            {
                for( int lp = tasks.Count - 1; lp >= 0; lp-- )
                {
                    TaskItem item = tasks[lp];
                    if( item.IsCancelled )
                    {
                        tasks.RemoveAt(lp);
                    }
                }
            }
            finally
            {
                tasks.EndWrite();
            }
        }

        /// <summary>
        /// 重启恢复任务.
        /// </summary>
        public void RestartResumeAllTask()
        {
            // Every task resumes first; only then are the tasks that ended up cancelled removed.
            tasks.Foreach(taskItem => taskItem.RestartResume());

            ClearCanceledTask();
        }

        /// <summary>
        /// Stop All tasks.
        /// </summary>
        public void StopAllTask(bool isAppExited)
        {
            this.isAppExited = isAppExited;
            SuspendSchedule();
            TaskItem[] items;
            tasks.BeginRead();
            try
            {
                items = tasks.CopyTo();
            }
            finally
            {
                tasks.EndRead();
                ResumeSchedule(false);
            }
            for( int lp = items.Length - 1; lp >= 0; lp-- )
            {
                TaskItem item = items[lp];
                item.Stop();
            }
        }

        /// <summary>
        /// Some critical property of all tasks maybe changed. This function will explicitly call all tasks' StateChanged event.
        /// </summary>
        public void NotifyAllTaskStateChanged()
        {
            tasks.BeginRead();
            try
            {
                foreach( TaskItem taskItem in tasks )
                {
                    taskItem.RaiseStateNotifications();
                }
            }
            finally
            {
                tasks.EndRead();
            }
            
        }

        internal void RaiseTaskAdded(TaskListEventArgs e)
        {
            OnTaskAdded(e);
        }

        internal void RaiseTaskRemoved(TaskListEventArgs e)
        {
            OnTaskRemoved(e);
        }

        internal void RaiseTaskStateChanged(TaskStateChangedEventArgs e)
        {
            OnTaskStateChanged(e);
        }

        /// <summary>
        /// Lowers the count on every completion, while CountWorkingTask raises it only when
        /// CountWorking is set.
        /// </summary>
        internal void HandleTaskCompleted(TaskCompletedEventArgs e)
        {
            activeTaskCount--;
            OnTaskCompleted(e);
        }

        internal void CountWorkingTask(TaskEventArgs e)
        {
            if( e.TaskItem.CountWorking )
            {
                activeTaskCount++;
            }
        }

        /// <summary>
        /// Raises ActiveTaskCountChanged on every add, passing the list event arguments along. The
        /// file is not saved while loading or after an exit stop.
        /// </summary>
        protected void OnTaskAdded(TaskListEventArgs e)
        {
            var h = taskAdded;
            if( h != null )
            {
                h(this, e);
            }
            OnActiveTaskCountChanged(e);
            if (!loading && !isAppExited )
            {
                Save();
            }
        }

        /// <summary>
        /// Schedulers see a removal with reason TaskFinish, the same reason a completion uses.
        /// </summary>
        protected void OnTaskRemoved(TaskListEventArgs e)
        {
            var h = taskRemoved;
            if( h != null )
            {
                h(this, e);
            }
            OnActiveTaskCountChanged(e);

            DoSchedule(new TaskScheduleEventArgs(e.TaskItem, TaskScheduleReason.TaskFinish));

            if (!isAppExited)
            {
                Save();
            }
        }

        /// <summary>
        /// A state change only triggers scheduling and does not rewrite the task file.
        /// </summary>
        protected void OnTaskStateChanged(TaskStateChangedEventArgs e)
        {
            var h = taskStateChanged;
            if( h != null )
            {
                h(this, e);
            }
            OnActiveTaskCountChanged(e);
            DoSchedule(e.Item, TaskScheduleReason.TaskStateChange);
        }

        /// <summary>
        /// Subscribers and the count event run before scheduling, so a TaskFinish pass can start
        /// other tasks before the file is saved.
        /// </summary>
        protected void OnTaskCompleted(TaskCompletedEventArgs e)
        {
            var h = taskCompleted;
            if( h != null )
            {
                h(this, e);
            }
            OnActiveTaskCountChanged(e);
            DoSchedule(e.TaskItem, TaskScheduleReason.TaskFinish);
            if (!isAppExited)
            {
                Save();
            }
        }

        protected void OnActiveTaskCountChanged(EventArgs e)
        {
            activeTaskCountChanged?.Invoke(this, e);
        }
    }
}
