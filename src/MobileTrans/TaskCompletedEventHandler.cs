/*
 * Delegates for general task events and for task completion notices.
 */
namespace MobileTrans
{
	public delegate void TaskEventHandler(object sender, TaskEventArgs e);
		
	public delegate void TaskCompletedEventHandler(object sender, TaskCompletedEventArgs e);
}
