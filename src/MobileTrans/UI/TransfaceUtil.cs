using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MobileTrans.UI {
	/// <summary>
	/// Binds the native TransfaceUtil class, which gives the native UI's localized strings by id.
	/// </summary>
	public static class TransfaceUtil {
		static readonly IntPtr class_ptr = Class.GetHandle ("TransfaceUtil");
		static readonly IntPtr selStringWithID_Handle = Selector.GetHandle ("stringWithID:");

		[Export ("stringWithID:")]
		public static string GetStr (int stringID)
		{
			return NSString.FromHandle (Transface_Main.Messaging.IntPtr_objc_msgSend_int (class_ptr, selStringWithID_Handle, stringID));
		}
	}
}
