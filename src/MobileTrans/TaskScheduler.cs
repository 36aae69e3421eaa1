/*
 * A base class for schedulers. It holds a task manager reference that is set and cleared through
 * internal methods, and InvokeOnSchedule passes schedule events to the subclass's OnSchedule. The
 * event arguments carry the task, the reason and a Handled flag that a subclass can set.
 */
using System;

namespace MobileTrans
{
	public abstract class TaskScheduler
	{
		private TaskManager taskManager;

		public TaskScheduler()
		{
		}

		internal void SetTaskManager( TaskManager taskManager )
		{
			this.taskManager = taskManager;
		}

		internal void ClearTaskManager()
		{
			taskManager = null;
		}

		internal void InvokeOnSchedule( TaskScheduleEventArgs e )
		{
			OnSchedule( e );
		}

		protected abstract void OnSchedule( TaskScheduleEventArgs e );

		public TaskManager TaskManager
		{
			get	{ return taskManager; }
		}
	}

	public class TaskScheduleEventArgs: EventArgs
	{
		private TaskItem item;
		private TaskScheduleReason reason;
		/// <summary>
		/// Starts false and changes only through the Handled setter.
		/// </summary>
		private bool handled;

		public TaskScheduleEventArgs( TaskItem senderTaskItem, TaskScheduleReason reason )
		{
			this.item = senderTaskItem;
			this.reason = reason;
		}

		public TaskItem TaskItem
		{
			get	{ return item; }
		}

		public TaskScheduleReason Reason
		{
			get	{ return reason; }
		}

		public bool Handled
		{
			get	{ return handled; }
			set	{ handled = value; }
		}
	}
}
