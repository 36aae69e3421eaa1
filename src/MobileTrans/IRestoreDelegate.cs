/*
 * Callback contract for the owner of a RestoreControl: playlist and music selection changes with a
 * count and byte size, alerts for an encrypted backup or an open iTunes, restore data updates,
 * statistics reset and reload, and BlackBerry password handling. Every method takes the
 * RestoreControl as its first argument, so one implementation can tell apart several controls.
 */
using System;

using ZALRELIN.Device;
using MonoMac.Foundation;

namespace MobileTrans
{
	/// <summary>
	/// i restore delegate.
	/// </summary>
	public interface IRestoreDelegate
	{
		void SelectedPlaylistItemWillChange(RestoreControl ctl);
		void SelectedPlaylistItemDidChange(RestoreControl ctl, int count, Int64 size);
		void MusicStateWillReset(RestoreControl ctl);
		void MusicStateDidReset(RestoreControl ctl);
		void ShowBackupFileEncryptedAlert(RestoreControl ctl, BackupFileType type);
		void ShowiTunesOpenedAlert(RestoreControl ctl);
		void UpdateRestoreData(RestoreControl ctl, NSArray restoreData);
		void ResetStatisticsInformation(RestoreControl ctl);
		void ReloadStatisticsInformation(RestoreControl ctl);
		void ReloadStatisticsInformation(RestoreControl ctl, bool forceReload);
		void ReloadMusicStatisticsInformation(RestoreControl ctl, bool forceReload);
		void GetBlackBerryPasswordWithAccount(RestoreControl ctl, string account, string Password);
		void BB10PasswordValidOrBackupDecryptFinished(RestoreControl ctl, int errorCode, bool pwIsValid, string key);
	}
}
