/*
 * Declares asynchronous calls for browser history, app cache, memory usage and optimization,
 * browser app listing and app cache size. Each returns an IAsyncTask and takes a
 * SyncCompletedHandler and userState. ClearBrowserAppCache alone is synchronous: it takes a
 * package and a device serial and returns a string. Properties expose memory figures, the history
 * count, browser sizes, browser app names and the total app cache size.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IPrivacyManager.
	/// </summary>
	public interface IPrivacyManager
	{
		IAsyncTask GetBrowserHistorylist(SyncCompletedHandler completed, object userState);
		
		IAsyncTask ClearBrowserHistorylist(SyncCompletedHandler completed, object userState);

		IAsyncTask ClearAppCache(SyncCompletedHandler completed, object userState);

		IAsyncTask GetPercentageofmemory(SyncCompletedHandler completed, object userState);

		IAsyncTask MemoryOptimization(SyncCompletedHandler completed, object userState);

		IAsyncTask GetBrowserApplist(SyncCompletedHandler completed, object userState);
		
		IAsyncTask GetAppCacheSize(SyncCompletedHandler completed, object userState);
		
		string ClearBrowserAppCache(string pkg, string deviceSN);
		
		int BeforeoptimizationMemory { get; }
		
		int AfteroptimizationMemory { get; }
		
		int BrowserHistoryCount { get; }
		
		long BrowserCacheSize { get; }

		long BrowserDataSize { get; }

		List<string> BrowserAppNames { get; }

		long AppCacheTotalSize { get; }


	}
}
