namespace MobileTrans.UI {
	/// <summary>
	/// The kind of counter the native UI hands to the data-collect delegate.
	/// </summary>
	public enum DataCollectType : int {
		SimpleDataCollect,
		MasterPageDataCollect,
		CustomStringDataCollect,
	}
}
