/*
 * Declares an app on the device that combines file media, an int id and single-item save with
 * package data, sizes, flags, app data directories, permissions and Wi-Fi install and uninstall
 * events.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
	public interface IDeviceAppItem: IFileMedia, IIntIdKeyDataItem, IMobileItemSync, IBaseMedia

	{
		/// <summary>
		/// Writes from a caller-supplied stream under destFileName; the overload below takes a path
		/// instead, and both take install media, overwrite, a completion handler and user state.
		/// </summary>
		IAsyncTask Write(System.IO.Stream sourceStream, 
		                 string destFileName, 
		                 AppInstallMedia appInstallMedia,
		                 bool overwrite,
		                 SyncCompletedHandler completed, 
		                 object userState);

		IAsyncTask Write(string path,
		                 AppInstallMedia appInstallMedia,
		                 bool overwrite,
		                 SyncCompletedHandler completed,
		                 object userState);

		string PackageName { get;}

		string DisplayName { get; }

		byte[] IconData { get;}

		string DataPath { get;}

		string Version { get; }

		int VersionCode { get;}

		long CacheSize { get; }

		long DataSize { get;}

		long Memory { get;}

		bool IsSystem { get;}

		bool IsBoot { get;}

		IAppdataDirectoryList Appdatas  { get;}

		AppAttributes AppAttributes { get;}
		
		IDictionary<string,string> Permissions { get; }

		event EventHandler WiFiInstallCompleted;

		event EventHandler WiFiUnInstallCompleted;
	}

}
