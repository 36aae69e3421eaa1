namespace MobileTrans.UI {
	/// <summary>
	/// A phone's connection state on the page. Members after Disconnected are the other spellings callers use.
	/// </summary>
	public enum MobileState : int {
		None,
		Connecting,
		Ready,
		Loading,
		Error,
		Disconnected,
		Start = None,
		State_Connecting = Connecting,
		ConnectionOK = Ready,
		InFailure = Error,
		State_DisConnected = Disconnected,
	}
}
