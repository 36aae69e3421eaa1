/*
 * Delegates for task state changes and for typed step changes, the latter restricted to TaskItem
 * types.
 */
namespace MobileTrans
{
	public delegate void TaskStateChangedEventHandler(object sender, TaskStateChangedEventArgs e);
	
	public delegate void TaskStepChangedEventHandler<TaskType, TaskStepType>(object sender, TaskStepChangedEventArgs<TaskType, TaskStepType> e) where TaskType : TaskItem;
}
