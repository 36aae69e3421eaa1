namespace MobileTrans.UI {
	/// <summary>
	/// The state of a transfer group (one kind of content). Exception is another spelling of Failed.
	/// </summary>
	public enum TransferGroupState : int {
		Normal,
		Started,
		Caching,
		Cached,
		Transfering,
		Finished,
		Failed,
		Exception = Failed,
	}
}
