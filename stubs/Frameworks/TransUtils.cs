// Stand-in for the native TransUtils class of the UI framework: its class methods on this host.
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Frameworks
{
	[Register ("TransUtils")]
	class TransUtils : NativeObject
	{
		// The console program is not registered with a window server, so there is no other instance to find.
		[Export ("runOneInstance")]
		static void RunOneInstance () { }

		// The host system's version stands in for the Mac OS X version.
		[Export ("macOSXVersionMajor")]
		static int Major () { return Environment.OSVersion.Version.Major; }

		[Export ("macOSXVersionMinor")]
		static int Minor () { return Environment.OSVersion.Version.Minor; }

		[Export ("macOSXVersionBugFix")]
		static int BugFix () { return Math.Max (0, Environment.OSVersion.Version.Build); }

		[Export ("warnRegistration:removed:")]
		static void WarnRegistration (string message, bool removed)
		{
			NSAlert.WithMessage ("registration: " + message + (removed ? " (the registration was removed)" : ""), "OK", null, null, null).RunModal ();
		}

		// No updater runs here, so there is nothing to keep for an update.
		[Export ("autoSaveUpdateReserve")]
		static bool AutoSaveUpdateReserve () { return false; }

		[Export ("removingPercentEncoding:")]
		static string RemovingPercentEncoding (string text) { return Uri.UnescapeDataString (text); }

		[Export ("addingPercentEncoding:")]
		static string AddingPercentEncoding (string text) { return Uri.EscapeDataString (text); }
	}
}
