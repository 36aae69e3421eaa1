namespace MobileTrans
{
	/// <summary>
	/// Task state.
	/// </summary>
	public enum TaskState
	{
		/// <summary>
		/// None is 0, so it is the default state.
		/// </summary>
		None = 0,
		Waiting,
		Running,
		Paused,
		Stopped,
		Finished,
		Failed,
		Cancelled
	}
}
