/*
 * Declares a rooted flag and status, asynchronous root by RootStatusFlags, clear root, and loading
 * of methods and status. It also declares a restart result, rule selection, a public status query
 * with a callback, and Reset.
 */
namespace ZALRELIN.Device
{
	public interface IRootManager
	{
		bool IsRooted {get;}
		
		IAsyncTask Root(RootStatusFlags rootType,SyncCompletedHandler completed, object userState);
		
		IAsyncTask ClearRoot(SyncCompletedHandler completed, object userState);
		
		RootStatus Status { get; }

		bool RootRestartResult();
		
		bool selectRule(string ruelPath);
		
		IAsyncTask LoadRootMethods(SyncCompletedHandler completed, object userState);
		
		IAsyncTask LoadRootStatus(SyncCompletedHandler completed, object userState);
		
		int MethodsCount { get; }
		
		RootDeviceDetail Methods { get; }
		
		PublicRootStatus GetPublicRootStatus(RootEventCallback checkCallBack);
		
		void Reset();
		
	}
}
