namespace MobileTrans.UI {
	/// <summary>
	/// The job chosen on the start page (UNKNOWN / Unset: none, the transfer page is left).
	/// Members after DataErasure are the other spellings callers use.
	/// </summary>
	public enum TransMode : int {
		Unset,
		DeviceToDevice,
		Backup,
		Restore,
		DataErasure,
		NotSpecified = Unset,
		UNKNOWN = Unset,
		OneClick = DeviceToDevice,
		BackupRestore = Backup,
		RestoreFromBackup = Restore,
		RESTORE = Restore,
		Wipe = DataErasure,
	}
}
