// Stand-in for MonoMac.AppKit.NSApplication: Main starts the program as the missing main nib would (see
// MainNib.cs) and runs the console loop (MainLoop.cs) until the user types quit; without a class
// registered as "AppDelegate" it ends at once. Modal windows and sheets are run on the console.
using System;
using System.Collections.Generic;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	public class NSApplication : NSObject
	{
		static NSApplication shared;
		readonly Dictionary<NSWindow, Tuple<NSObject, Selector, IntPtr, NSWindow>> sheets = new Dictionary<NSWindow, Tuple<NSObject, Selector, IntPtr, NSWindow>> ();
		int? stopCode;

		public static NSApplication SharedApplication {
			get { return shared ?? (shared = new NSApplication ()); }
		}

		public NSApplicationDelegate Delegate { get; set; }

		public NSMenu MainMenu { get; set; }

		public NSWindow ModalWindow { get; private set; }

		// Registers the classes of the loaded assemblies (the runtime stand-in reads their [Register]).
		public static void Init ()
		{
			Class.GetHandle ("NSObject");
		}

		public static void Main (string [] args)
		{
			Init ();
			var type = Class.Lookup ("AppDelegate").Managed;
			if (type == null)
				return;
			var app = SharedApplication;
			app.Delegate = (NSApplicationDelegate) Activator.CreateInstance (type);
			app.MainMenu = MainNib.MainMenu (app);
			app.Delegate.WillFinishLaunching (new NSNotification ("NSApplicationWillFinishLaunchingNotification", app));
			app.Delegate.FinishedLaunching (new NSNotification ("NSApplicationDidFinishLaunchingNotification", app));
			MainLoop.Run (() => false);
			app.Delegate.WillTerminate (new NSNotification ("NSApplicationWillTerminateNotification", app));
		}

		[Export ("terminate:")]
		public void Terminate (NSObject sender)
		{
			MainLoop.Quit ();
		}

		public int RunModalForWindow (NSWindow theWindow)
		{
			var outerCode = stopCode;
			var outerWindow = ModalWindow;
			stopCode = null;
			ModalWindow = theWindow;
			theWindow.MakeKeyAndOrderFront (this);
			MainLoop.Run (() => stopCode.HasValue);
			int code = stopCode ?? -1001;
			stopCode = outerCode;
			ModalWindow = outerWindow;
			return code;
		}

		public void StopModal ()
		{
			stopCode = -1000;
		}

		public void StopModalWithCode (int returnCode)
		{
			stopCode = returnCode;
		}

		public void BeginSheet (NSWindow sheet, NSWindow docWindow)
		{
			BeginSheet (sheet, docWindow, null, null, IntPtr.Zero);
		}

		public void BeginSheet (NSWindow sheet, NSWindow docWindow, NSObject modalDelegate, Selector didEndSelector, IntPtr contextInfo)
		{
			if (docWindow != null)
				docWindow.AttachedSheet = sheet;
			lock (sheets)
				sheets [sheet] = Tuple.Create (modalDelegate, didEndSelector, contextInfo, docWindow);
			MainLoop.Print ("sheet " + sheet.Identifier + " on window " + (docWindow == null ? "none" : docWindow.Identifier));
			sheet.MakeKeyAndOrderFront (this);
		}

		public void EndSheet (NSWindow sheet)
		{
			EndSheet (sheet, -1000);
		}

		// Sends the sheet's did-end selector (sheet, code, context) to its modal delegate.
		public void EndSheet (NSWindow sheet, int returnCode)
		{
			Tuple<NSObject, Selector, IntPtr, NSWindow> end;
			lock (sheets) {
				if (!sheets.TryGetValue (sheet, out end))
					return;
				sheets.Remove (sheet);
			}
			if (end.Item4 != null)
				end.Item4.AttachedSheet = null;
			MainLoop.Print ("sheet " + sheet.Identifier + " ended: " + returnCode);
			sheet.OrderOut (this);
			if (end.Item1 != null && end.Item2 != null && Runtime.RespondsToSelector (end.Item1.Handle, end.Item2.Name))
				Runtime.Send (end.Item1.Handle, end.Item2.Handle, sheet.Handle, returnCode, end.Item3);
		}
	}
}
