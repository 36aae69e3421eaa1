namespace MobileTrans.UI {
	/// <summary>
	/// Which phone of the page a call is about. Members after Destination are the other spellings callers use.
	/// </summary>
	public enum MobileIdentifier : int {
		Source,
		Destination,
		SourceMobile = Source,
		eSource = Source,
		Dest = Destination,
		DestinationMobile = Destination,
	}
}
