namespace MobileTrans.UI {
	/// <summary>
	/// A phone's system, as the native UI asks for it (Normal: neither).
	/// </summary>
	public enum MobileSystemType : int {
		Other,
		iOS,
		Android,
		Normal = Other,
	}
}
