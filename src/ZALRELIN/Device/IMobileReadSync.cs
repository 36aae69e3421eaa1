/*
 * Declares asynchronous Load plus sync state, sync version and supported sync features.
 */
namespace ZALRELIN.Device
{
	public interface IMobileReadSync
	{
		IAsyncTask Load(SyncCompletedHandler completed, object userState);

		SyncState SyncState { get;}

		int SyncVersion { get; }

		MobileSyncSupports SyncSupports { get; }
	}
}
