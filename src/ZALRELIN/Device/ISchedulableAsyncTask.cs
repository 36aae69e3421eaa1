/*
 * Extends IAsyncTask with its scheduler and with adding to a schedule and starting through a
 * scheduler, optionally synchronously.
 */
namespace ZALRELIN.Device
{
	public interface ISchedulableAsyncTask: IAsyncTask
	{
		IAsyncTaskScheduler Scheduler { get;}
		
		bool AddToSchedule(IAsyncTaskScheduler scheduler);
		
		bool StartByScheduler(IAsyncTaskScheduler scheduler, bool synchronous);
	}
	
}
