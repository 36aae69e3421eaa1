namespace MobileTrans.UI {
	/// <summary>
	/// A known reason a transfer task failed; no caller names one yet.
	/// </summary>
	public enum KnowedTaskErrorCode : int {
	}
}
