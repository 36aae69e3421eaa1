/*
 * Exposes one statistics item and an asynchronous LoadStat call.
 */
namespace ZALRELIN.Device
{
	public interface IMobileStatistics
	{
		IStatItem StatItem { get; }

		IAsyncTask LoadStat(SyncCompletedHandler completed, object userState);
	}
}
