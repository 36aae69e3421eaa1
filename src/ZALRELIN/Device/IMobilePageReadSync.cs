/*
 * Declares loading in pages of pageSize, with a per-page handler and a final handler.
 */
namespace ZALRELIN.Device
{
	public interface IMobilePageReadSync
	{
		IAsyncTask Load(int pageSize,
		                SyncPageReadHandler pageCompleted,
		                SyncCompletedHandler completed,
		                object userState);
	}
}
