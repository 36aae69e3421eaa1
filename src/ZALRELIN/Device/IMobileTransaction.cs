/*
 * Declares begin, rollback and asynchronous commit, alongside a batch count.
 */
namespace ZALRELIN.Device
{
	public interface IMobileTransaction
	{
		int BatchCount { get;}

		bool BeginTransaction();

		void Rollback();

		IAsyncTask Commit(SyncCompletedHandler callback, object userState);
	}
}
