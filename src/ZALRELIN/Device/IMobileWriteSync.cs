/*
 * Declares an asynchronous Save with a completion handler and user state.
 */
namespace ZALRELIN.Device
{
	public interface IMobileWriteSync
	{
		IAsyncTask Save(SyncCompletedHandler completed, object userState);
	}
}
