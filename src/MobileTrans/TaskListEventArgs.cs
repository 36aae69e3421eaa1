/*
 * Carries the task, the kind of list change and the list position where it happened.
 */
using System;

namespace MobileTrans
{
	public class TaskListEventArgs: TaskEventArgs
	{
		private TaskListChangeType eventType;
		private int index;

		public TaskListEventArgs( TaskItem item, TaskListChangeType eventType, int index )
			:base(item)
		{
			this.eventType = eventType;
			this.index = index;
		}

		public TaskListChangeType EventType
		{
			get	{ return eventType; }
		}

		public int Index
		{
			get	{ return index; }
		}
	}
}
