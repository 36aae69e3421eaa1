namespace MobileTrans.UI {
	/// <summary>
	/// The kind of backup a restore reads. Members after iCloudBackup are the other spellings callers use.
	/// </summary>
	public enum RestoreMode : int {
		Unset,
		WSBackup,
		BlackBerry,
		iTunesBackup,
		iTunesMusic,
		iCloudBackup,
		SyroMex = WSBackup,
		BBBackup = BlackBerry,
		iTBackup = iTunesBackup,
		iTMusic = iTunesMusic,
		iCloud = iCloudBackup,
	}
}
