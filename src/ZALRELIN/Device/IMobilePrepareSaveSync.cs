/*
 * Declares asynchronous clear-all and a prepare step driven by a purpose, both returning
 * IAsyncTask with a handler and userState.
 */
namespace ZALRELIN.Device
{
	public interface IMobilePrepareSaveSync
	{
		IAsyncTask ClearAll(SyncCompletedHandler callback,
		                    object userState);

		IAsyncTask PrepareSave(PurposeOfPrepareSave purpose,
		                       SyncCompletedHandler completed,
		                       object userState);

	}
}
