namespace MobileTrans.UI {
	/// <summary>
	/// A kind of content on the transfer page; crosses to the native UI as its int value.
	/// Members after System are the other spellings callers use for the same kinds.
	/// </summary>
	public enum TransferContent : int {
		Table,
		Contact,
		Calendar,
		CallLog,
		SMS,
		App,
		Photo,
		Music,
		Video,
		Ringtone,
		System,
		Contacts = Contact,
		transfer_content_contacts = Contact,
		KTransferContent_Contact = Contact,
		KTransferContent_Calendar = Calendar,
		TransferItem_Calendar_Event = Calendar,
		CallHistory = CallLog,
		KTransferContent_Calllog = CallLog,
		call_log_number = CallLog,
		Message = SMS,
		Sms = SMS,
		kSMS = SMS,
		KTransferContent_SMS = SMS,
		Apps = App,
		KTransferContent_Application = App,
		Photos = Photo,
		KTransferContent_Photo = Photo,
		KTransferContent_Music = Music,
		TransferItem_Media_Audio = Music,
		KTransferContent_Video = Video,
	}
}
