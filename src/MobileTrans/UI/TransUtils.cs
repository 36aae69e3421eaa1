using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MobileTrans.UI {
	/// <summary>
	/// Binds the class methods of the native TransUtils class: host checks and helpers of the native UI.
	/// Each member sends one selector to the class.
	/// </summary>
	public static class TransUtils {
		static readonly IntPtr class_ptr = Class.GetHandle ("TransUtils");
		static readonly IntPtr selRunOneInstanceHandle = Selector.GetHandle ("runOneInstance");
		static readonly IntPtr selMacOSXVersionMajorHandle = Selector.GetHandle ("macOSXVersionMajor");
		static readonly IntPtr selMacOSXVersionMinorHandle = Selector.GetHandle ("macOSXVersionMinor");
		static readonly IntPtr selMacOSXVersionBugFixHandle = Selector.GetHandle ("macOSXVersionBugFix");
		static readonly IntPtr selWarnRegistrationRemoved_Handle = Selector.GetHandle ("warnRegistration:removed:");
		static readonly IntPtr selAutoSaveUpdateReserveHandle = Selector.GetHandle ("autoSaveUpdateReserve");
		static readonly IntPtr selRemovingPercentEncoding_Handle = Selector.GetHandle ("removingPercentEncoding:");
		static readonly IntPtr selAddingPercentEncoding_Handle = Selector.GetHandle ("addingPercentEncoding:");

		/// <summary>
		/// Called at the earliest stage of the launch so that the application runs only once.
		/// </summary>
		[Export ("runOneInstance")]
		public static void RunOneInstance ()
		{
			Transface_Main.Messaging.void_objc_msgSend (class_ptr, selRunOneInstanceHandle);
		}

		[Export ("macOSXVersionMajor")]
		public static int MacOSXVersionMajor ()
		{
			return Transface_Main.Messaging.int_objc_msgSend (class_ptr, selMacOSXVersionMajorHandle);
		}

		[Export ("macOSXVersionMinor")]
		public static int MacOSXVersionMinor ()
		{
			return Transface_Main.Messaging.int_objc_msgSend (class_ptr, selMacOSXVersionMinorHandle);
		}

		[Export ("macOSXVersionBugFix")]
		public static int MacOSXVersionBugFix ()
		{
			return Transface_Main.Messaging.int_objc_msgSend (class_ptr, selMacOSXVersionBugFixHandle);
		}

		/// <summary>
		/// Tells the user what the online licence check answered; removed is true when the check took the
		/// registration away.
		/// </summary>
		[Export ("warnRegistration:removed:")]
		public static void WarnRegistration (string message, bool removed)
		{
			if (message == null)
				throw new ArgumentNullException ("message");
			var nsstring = NSString.CreateNative (message);
			Transface_Main.Messaging.void_objc_msgSend_IntPtr_bool (class_ptr, selWarnRegistrationRemoved_Handle, nsstring, removed);
			NSString.ReleaseNative (nsstring);
		}

		/// <summary>
		/// Saves what the application keeps across an update; true when something was saved.
		/// </summary>
		[Export ("autoSaveUpdateReserve")]
		public static bool AutoSaveUpdateReserve ()
		{
			return Transface_Main.Messaging.bool_objc_msgSend (class_ptr, selAutoSaveUpdateReserveHandle);
		}

		[Export ("removingPercentEncoding:")]
		public static string RemovingPercentEncoding (string txt)
		{
			if (txt == null)
				throw new ArgumentNullException ("txt");
			var nsstring = NSString.CreateNative (txt);
			string result = NSString.FromHandle (Transface_Main.Messaging.IntPtr_objc_msgSend_IntPtr (class_ptr, selRemovingPercentEncoding_Handle, nsstring));
			NSString.ReleaseNative (nsstring);
			return result;
		}

		[Export ("addingPercentEncoding:")]
		public static string AddingPercentEncoding (string txt)
		{
			if (txt == null)
				throw new ArgumentNullException ("txt");
			var nsstring = NSString.CreateNative (txt);
			string result = NSString.FromHandle (Transface_Main.Messaging.IntPtr_objc_msgSend_IntPtr (class_ptr, selAddingPercentEncoding_Handle, nsstring));
			NSString.ReleaseNative (nsstring);
			return result;
		}
	}
}
