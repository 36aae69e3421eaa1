namespace MobileTrans.UI {
	/// <summary>
	/// The state of a content row. Members after Transfered are the other spellings callers use.
	/// </summary>
	public enum TransferContentState : int {
		NotSet,
		Loading,
		Normal,
		NotSupported,
		Downloading,
		Downloaded,
		Transfering,
		Transfered,
		NotReady = NotSet,
		Updating = Loading,
		Load = Loading,
		Available = Normal,
		CanTransfer = Normal,
		NotSupport = NotSupported,
	}
}
