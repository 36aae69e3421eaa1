/*
 * Sends IQ packets through a Session and turns their responses into task completion, progress and
 * per-item results. IQQueryTask wraps one packet: the session reports each response page to a
 * response handler, and reports the end of the exchange to OnCompleted, which completes the task.
 * DataIQQueryTask and DataItemIQQueryTask add item-level results: they raise an item callback on
 * the last page, and the item variant accepts or rejects the data item's pending changes.
 * MultiIQQueryTask runs its queued tasks one after another and stops at the first response that is
 * not a success. It weights progress by each task's progressWeight.
 */
namespace ZALRELIN.Device.Android
{
  using System.ComponentModel;
  using System.Threading;
  using ZALRELIN.Device.Android.Protocols;
  using ZALRELIN.Device.Android.Protocols.Packets;
  using ZALRELIN;
  internal class IQQueryTask : AsyncTask
  {
    Session session;
    IQPacket query;
    IQResponseEventHandler iqcompleted;
    SyncPageReadHandler pageCompleted;

    /// <summary>
    /// This task's share of a MultiIQQueryTask's combined progress. Only the six-argument
    /// constructor changes it from 100, so tasks from the other constructors all count equally.
    /// </summary>
    internal int progressWeight = 100;

    #region Constructors

    public IQQueryTask(IQPacket query, IQResponseEventHandler completed, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed2, object userState, int progressWeight)
      : base(completed2, userState)
    {
      this.query = query;
      this.iqcompleted = completed;
      this.pageCompleted = pageCompleted;
      this.progressWeight = progressWeight;
    }

    public IQQueryTask(IQPacket query, IQResponseEventHandler completed, SyncCompletedHandler completed2, object userState)
      : base(completed2, userState)
    {
      this.query = query;
      this.iqcompleted = completed;
    }

    /// <summary>
    /// Unlike the other constructors, this one passes no completion handler to the base and sets
    /// userState directly. MultiIQQueryTask.Add uses it, and the multi task tracks completion
    /// itself.
    /// </summary>
    public IQQueryTask(IQPacket query, IQResponseEventHandler completed, object userState)
    {
      this.iqcompleted = completed;
      this.query = query;
      this.userState = userState;
    }

    public IQQueryTask(IQPacket query, SyncCompletedHandler completed, object userState)
      : base(completed, userState)
    {
      this.query = query;
    }

    #endregion

    public IAsyncTask Start(Session session)
    {
      return this.Start(session, null);
    }

    /// <summary>
    /// When a handler is given, it replaces OnIQCompleted as the session's response callback, so
    /// the iqcompleted delegate runs only if the handler calls OnIQCompleted itself, as
    /// MultiIQQueryTask.OnTaskCompleted does. The returned object is the session's async result,
    /// not this task. Its progress events are relayed into this task's progress.
    /// </summary>
    public virtual IAsyncTask Start(Session session, IQResponseEventHandler handler)
    {
      this.State = AsyncTaskState.Running;
      this.session = session;
      IIQAsyncResult iqResult;
      if (handler != null)
      {
        iqResult = session.SendIQPacket(this.query,
          handler,
          this.pageCompleted,
          new SyncCompletedHandler(this.OnCompleted),
          this.userState);
      }
      else
      {
        iqResult = session.SendIQPacket(this.query,
          new IQResponseEventHandler(this.OnIQCompleted),
          this.pageCompleted,
          new SyncCompletedHandler(this.OnCompleted),
          this.userState);
      }
      ((IAsyncTask)iqResult).ProgressChanged += new ProgressChangedEventHandler(this.OnProgress);
      return iqResult;
    }

    /// <summary>
    /// Sends the packet only if an earlier Start stored a session and the state is Ready. The
    /// result then comes from base.WaitTaskDone for that request; in every other case the work
    /// reports true at once.
    /// </summary>
    protected override bool OnWork(object workUserState)
    {
      if (this.session != null)
      {
        if (this.State == AsyncTaskState.Ready)
        {
          IIQAsyncResult iqResult = session.SendIQPacket(this.query,
              new IQResponseEventHandler(this.OnIQCompleted),
              this.pageCompleted,
              new SyncCompletedHandler(this.OnCompleted),
              this.userState);
          return base.WaitTaskDone(iqResult);
        }
      }
      return true;
    }

    /// <summary>
    /// Virtual so the data-item subclasses can act on the response before and after the caller's
    /// delegate runs. It is called once per response page, not once per request.
    /// </summary>
    protected internal virtual void OnIQCompleted(object sender, IQResponseEventArgs e)
    {
      if (this.iqcompleted != null)
        this.iqcompleted(sender, e);
    }

    protected void OnProgress(object sender, ProgressChangedEventArgs e)
    {
      this.OnProgress(e);
    }

    /// <summary>
    /// The session's end-of-exchange callback; it completes this task with the session's arguments
    /// unchanged.
    /// </summary>
    void OnCompleted(object sender, SyncCompletedEventArgs e)
    {
      base.Complete(e);
    }

    public IQPacket Query
    {
      get { return this.query; }
    }
  }

  internal class DataIQQueryTask : IQQueryTask
  {
    SyncItemAction action;
    SyncItemCompletedHandler completed2;
    public DataIQQueryTask(IQPacket query, IQResponseEventHandler completed, SyncItemCompletedHandler completed2, object userState, object syncObject, SyncItemAction action)
      : base(query, completed, userState)
    {
      this.completed2 = completed2;
      this.SyncObject = syncObject;
      this.action = action;
    }

    /// <summary>
    /// The base delegate runs on every page, but the item-completed callback fires only on the last
    /// page. A paged response therefore yields exactly one item result, carrying this task's
    /// userState, SyncObject and action.
    /// </summary>
    protected internal override void OnIQCompleted(object sender, IQResponseEventArgs e)
    {
      base.OnIQCompleted(sender, e);
      if (e.IsLastPage && this.completed2 != null)
        this.completed2(sender, e.ToSyncItemCompletedEventArgs(userState, this.SyncObject, this.action));
    }

    public SyncItemAction Action
    {
      get { return this.action; }
    }
  }

  /// <summary>
  /// The SyncObject is the data item itself, and the sync action is fixed from the item's state
  /// when the task is built.
  /// </summary>
  internal class DataItemIQQueryTask : DataIQQueryTask
  {
    public DataItemIQQueryTask(IDataItem dataItem, IQPacket packet, SyncItemCompletedHandler completed, object userState)
      : base(packet, null, completed, userState, dataItem, ItemStateToSyncAction(dataItem.ItemState))
    {
    }

    public DataItemIQQueryTask(IDataItem dataItem, IQPacket packet, IQResponseEventHandler completed1, SyncItemCompletedHandler completed2, object userState)
      : base(packet, completed1, completed2, userState, dataItem, ItemStateToSyncAction(dataItem.ItemState))
    {
    }

    /// <summary>
    /// On success the changes are accepted before any handler runs. Rejection is checked only after
    /// the handlers run, so a handler that rewrites e.State to response prevents the rollback;
    /// Video.OnDeleted relies on this. This runs on every page.
    /// </summary>
    protected internal override void OnIQCompleted(object sender, IQResponseEventArgs e)
    {
      if (e.State == IQResponseType.response)
      {
        this.DataItem.AcceptChanges();
      }
      base.OnIQCompleted(sender, e);
      if (e.State != IQResponseType.response)
      {
        this.DataItem.RejectChanges();
      }
    }

    public IDataItem DataItem
    {
      get { return (IDataItem)this.SyncObject; }
    }

    /// <summary>
    /// Added, Deleted and Modified map to their sync actions; every other state maps to None.
    /// </summary>
    static SyncItemAction ItemStateToSyncAction(DataItemState state)
    {
      switch (state)
      {
        case DataItemState.Added:
          return SyncItemAction.Added;
        case DataItemState.Deleted:
          return SyncItemAction.Delete;
        case DataItemState.Modified:
          return SyncItemAction.Modified;
      }
      return SyncItemAction.None;
    }
  }

  internal class MultiIQQueryTask : BaseAsyncTask
  {
    Session session;
    System.Collections.Generic.List<IQQueryTask> tasks;
    IAsyncTask asyncTask;
    /// <summary>
    /// Position of the running task in tasks; CurrentTask and the progress handler read this index.
    /// </summary>
    int index;
    IQResponseType responseState = IQResponseType.response;
    /// <summary>
    /// Sum of the progressWeight of tasks whose last page has arrived. It is divided by
    /// totalWeight, which is summed over all tasks when index 0 starts.
    /// </summary>
    int completedWeight;
    int totalWeight;
    SyncCompletedHandler completed2;

    public MultiIQQueryTask(Session session, SyncCompletedHandler completed, object userState)
      : this(session, completed, null, userState)
    {
    }

    public MultiIQQueryTask(Session session, SyncCompletedHandler completed, SyncCompletedHandler completed2, object userState)
      : base(completed, userState)
    {
      this.session = session;
      this.tasks = new System.Collections.Generic.List<IQQueryTask>();
      this.completed2 = completed2;
    }

    public void Add(IQPacketType iqType, IQQuery query, IQResponseEventHandler handler, object userState)
    {
      IQPacket packet = new IQPacket(iqType, query);
      this.Add(packet, handler, userState);
    }

    public void Add(IQPacket query, IQResponseEventHandler handler, object userState)
    {
      // Built with the constructor that leaves progressWeight at 100 and registers no completion
      // handler of its own.
      IQQueryTask task = new IQQueryTask(query, handler, userState);
      this.tasks.Add(task);
    }

    public void Add(IQPacket query, IQResponseEventHandler handler, object userState, int progressWeight)
    {
      Add(query, handler, null, userState, progressWeight);
    }

    public void Add(IQPacket query, IQResponseEventHandler handler, SyncPageReadHandler pageCompleted, object userState, int progressWeight)
    {
      IQQueryTask task = new IQQueryTask(query, handler, pageCompleted, null, userState, progressWeight);
      this.tasks.Add(task);
    }

    public void Add(IQQueryTask task)
    {
      if (task != null)
        this.tasks.Add(task);
    }

    /// <summary>
    /// Start passes this method to the session as the response handler, so the current task's own
    /// OnIQCompleted is invoked here by hand. With weights 100, 50 and 50 (total 200), the first
    /// task's last page reports 100*100/200 = 50%. A cancelled run reports cancelled whatever the
    /// response was. A success with tasks left starts the next task. Anything else, including an
    /// error, ends the run with this response, and later tasks never start.
    /// </summary>
    void OnTaskCompleted(object sender, IQResponseEventArgs e)
    {
      IQQueryTask task = this.CurrentTask;
      task.OnIQCompleted(sender, e);

      if (e.IsLastPage)
      {
        int next = this.index + 1;
        this.completedWeight += task.progressWeight;
        this.OnProgress(completedWeight * 100 / totalWeight);
        this.responseState = e.State;
        if (this.IsCancelled)
        {
          this.responseState = IQResponseType.cancelled;
          this.OnAllCompleted(this, new IQResponseEventArgs(this.responseState, userState));
        }
        else if (e.State == IQResponseType.response && next < this.tasks.Count)
        {
          this.Start(next);
        }
        else
        {
          this.OnAllCompleted(sender, e);
        }
      }
    }

    /// <summary>
    /// The same SyncCompletedEventArgs goes first to the base completion, then to completed2,
    /// before the task is marked complete.
    /// </summary>
    void OnAllCompleted(object sender, IQResponseEventArgs e)
    {
      SyncCompletedEventArgs completedArgs = e.ToSyncCompletedEventArgs(userState);
      this.OnCompleted(completedArgs);
      SyncCompletedHandler completed2 = this.completed2;
      if (completed2 != null)
        completed2(this, completedArgs);
      base.Complete();
    }

    public void Start()
    {
      this.Start(0);
    }

    /// <summary>
    /// totalWeight is recomputed only when index 0 starts, so tasks added after that point are not
    /// counted in it. Each started task's progress feeds currentTaskProgressChanged.
    /// </summary>
    void Start(int index)
    {
      if (index < this.tasks.Count)
      {
        if (index == 0)
        {
          this.totalWeight = 0;
          foreach (IQQueryTask task in this.tasks)
          {
            this.totalWeight += task.progressWeight;
          }
        }
        this.index = index;
        IQQueryTask task2 = this.tasks[index];

        this.asyncTask = task2.Start(session, this.OnTaskCompleted);
        asyncTask.ProgressChanged += this.currentTaskProgressChanged;
        if (index == 0)
          this.OnProgress(0);
      }
      else
      {
        // With no tasks, completion still fires, but on a pool thread, so callers always receive
        // it asynchronously; a result set before the start (a failure) is kept.
        ThreadPool.QueueUserWorkItem(this.AllCompleted, this.userState);
      }
    }

    /// <summary>
    /// The pool-thread completion for an empty list. IsSuccess chooses response or error, and
    /// progress jumps to 100 first.
    /// </summary>
    void AllCompleted(object userState)
    {
      this.OnProgress(100);
      this.OnAllCompleted(null, new IQResponseEventArgs(this.IsSuccess ? IQResponseType.response : IQResponseType.error, userState));
    }

    /// <summary>
    /// Adds the current task's partial share to the finished weight. For example, with 100 of 200
    /// done and a weight-50 task at 50%: (100 + 50*50/100) * 100 / 200 = 62.
    /// </summary>
    void currentTaskProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      IQQueryTask task = this.tasks[index];
      this.OnProgress((completedWeight + e.ProgressPercentage * task.progressWeight / 100) * 100 / totalWeight);
    }

    /// <summary>
    /// Cancels the running session result and every task after the current index. When the running
    /// request's last page arrives, OnTaskCompleted sees IsCancelled and reports cancelled.
    /// </summary>
    public override void Cancel()
    {
      base.Cancel();
      if (this.asyncTask != null)
      {
        this.asyncTask.Cancel();
      }
      for (int i = this.index + 1; i < this.tasks.Count; i++)
      {
        IQQueryTask task = this.tasks[i];
        task.Cancel();
      }
    }

    IQQueryTask CurrentTask
    {
      get { return (IQQueryTask)this.tasks[this.index]; }
    }
  }
}
