/*
 * Adds a list save that takes both an overall and a per-item completion handler.
 */
namespace ZALRELIN.Device
{
	public interface IMobileListSync: IMobileSync
	{
		IAsyncTask Save(SyncCompletedHandler allCompleted,
		                SyncItemCompletedHandler itemCompleted, 
		                object userState);
	}
}
