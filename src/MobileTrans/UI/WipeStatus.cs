namespace MobileTrans.UI {
	/// <summary>
	/// The state of an erase step.
	/// </summary>
	public enum WipeStatus : int {
		eInWiping,
		eWipeSuccess,
		eWipeFailed,
	}
}
