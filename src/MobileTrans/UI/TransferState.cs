namespace MobileTrans.UI {
	/// <summary>
	/// The state of a running transfer while the user is asked to stop it.
	/// Members after Cancelling are the other spellings callers use.
	/// </summary>
	public enum TransferState : int {
		Transfering,
		Stopping,
		Cancelling,
		Transfer_Done = Transfering,
		Transfer_Pending = Stopping,
		Transfer_Abort = Cancelling,
	}
}
