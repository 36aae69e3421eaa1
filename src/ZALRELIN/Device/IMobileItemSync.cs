/*
 * Declares saving a single item with a per-item completion handler.
 */
namespace ZALRELIN.Device
{
	public interface IMobileItemSync
	{
		IAsyncTask Save(SyncItemCompletedHandler callback, object userState);
	}
}
