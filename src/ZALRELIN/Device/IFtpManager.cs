/*
 * Declares a started flag, asynchronous start on command and data ports, and stop.
 */
namespace ZALRELIN.Device
{
	public interface IFtpManager
	{
		bool IsStarted { get;}

		IAsyncTask Start(int cmdPort, int dataPort, SyncCompletedHandler completed);

		IAsyncTask Stop(SyncCompletedHandler completed);
	}
}
