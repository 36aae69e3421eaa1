namespace MobileTrans
{
	public delegate void TaskListEventHandler(object sender, TaskListEventArgs e);
		
	/// <summary>
	/// The values are fixed as 0 and 1.
	/// </summary>
	public enum TaskListChangeType
	{
		//add a task
		Add = 0,
		//remove a task
		Remove=1,
	}
}
