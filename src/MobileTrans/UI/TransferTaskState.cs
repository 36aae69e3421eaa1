namespace MobileTrans.UI {
	/// <summary>
	/// The state of one task of a transfer group.
	/// </summary>
	public enum TransferTaskState : int {
		Transfering,
		Finished,
		Failed,
		Skipped,
	}
}
