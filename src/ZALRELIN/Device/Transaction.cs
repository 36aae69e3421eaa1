using System.Collections.Generic;
using System.Linq;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Queues tasks between Begin and Commit. Commit hands the queued tasks to the Commiting
	/// handler on a new task (GetCommitingTasks lists them there); Rollback drops them.
	/// </summary>
	public class Transaction
	{
		private readonly List<IAsyncTask> tasks = new List<IAsyncTask>();
		private IAsyncTask[] commitingTasks = new IAsyncTask[0];
		private bool inTransaction;

		public event AsyncTaskWorkCallback Commiting;

		public bool InTransaction
		{
			get { return inTransaction; }
		}

		/// <summary>
		/// Starts queuing; returns the number of tasks already queued.
		/// </summary>
		public int Begin()
		{
			inTransaction = true;
			return tasks.Count;
		}

		public void AddTaskDelayCommit(IAsyncTask task)
		{
			tasks.Add(task);
		}

		public void Rollback()
		{
			tasks.Clear();
			inTransaction = false;
		}

		public int CommitingTaskCount
		{
			get { return commitingTasks.Length; }
		}

		public T[] GetCommitingTasks<T>()
		{
			return commitingTasks.OfType<T>().ToArray();
		}

		public IAsyncTask Commit(SyncCompletedHandler callback, object userState)
		{
			commitingTasks = tasks.ToArray();
			tasks.Clear();
			inTransaction = false;
			AsyncTask task = new AsyncTask(OnCommiting, null, callback, userState);
			task.Start(false);
			return task;
		}

		private bool OnCommiting(AsyncTask sender, object userState)
		{
			AsyncTaskWorkCallback handler = Commiting;
			return handler == null || handler(sender, userState);
		}
	}
}
