namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IParallelAsyncTaskScheduler.
	/// </summary>
	public interface IParallelAsyncTaskScheduler: IAsyncTaskScheduler
	{
		/// <summary>
		/// Limits how many scheduled tasks run at once.
		/// </summary>
		int MaxParallelTaskCount { get;set;}
	}
}
