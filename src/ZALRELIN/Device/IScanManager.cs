/*
 * Declares asynchronous backup, privacy data scan, app data scan and app listing, each taking a
 * SyncCompletedHandler, plus the backup path, the current data type, the app list and its count.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IScanManager.
	/// </summary>
	public interface IScanManager
	{
		IAsyncTask BackupData(SyncCompletedHandler callback);
		
		string DeviceBackupPath { get; }
		
		IAsyncTask ScanPrivacyData(IList dataTypeList, Dictionary<RecoverDataType, int> typeCountDict, IList scanList, string scanPath, SyncCompletedHandler callback);
		
		IAsyncTask ScanAppsData(SyncCompletedHandler callback);
		
		RecoverDataType CurrDataType { get; }

		IAsyncTask GetApps(SyncCompletedHandler callback);

		List<IAppItem> Apps { get; }

		int AppsCount { get; }
	}
}
