namespace MobileTrans
{
	/// <summary>
	/// Why the scheduler is asked to run again.
	/// </summary>
	public enum TaskScheduleReason
	{
		StartNextTask = TaskRequest,
		TaskRequest = 0,
		TaskFinish,
		//taskStage changed
		TaskStateChange,
		//taskStep changed
		TaskStepChange,
		
		SchedulePolicyChange,
	}
		
		
	/// <summary>
	/// Task execute mode.
	/// </summary>
	public enum TaskExecuteMode
	{
		/// <summary>
		/// move next.
		/// </summary>
		Asynchronous = 0,
		
		/// <summary>
		/// wait until done.
		/// </summary>
		Synchronous
	}
	
	/// <summary>
	/// None means no platform is recommended.
	/// </summary>
	public enum RecommendType
	{
		None,
		Android,
		iOS
	}
}
