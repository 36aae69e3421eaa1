// Stand-in for the vendor's registration sheet, Product.Registration.RegisterCtl (the binding and its native
// class are not in the project). The sheet shows on the console; typed "regkey <email> <key>" hands the email
// and key to the licence store (its delegate, see IMRegisterMgr.cs), which refuses every key; "close register"
// (or "close registerAtLaunch") closes the sheet. The vendor's web pages are not reached from here.
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Product.Registration
{
	public class RegisterCtl : NSObject
	{
		public RegisterCtl ()
		{
			RegWnd = new NSWindow ("register");
			LaunchWnd = new NSWindow ("registerAtLaunch");
			RegWnd.WillClose += SheetWillClose;
			LaunchWnd.WillClose += SheetWillClose;
			MainLoop.AddCommand ("regkey", "<email> <key>", a => {
				if (a.Length < 2)
					MainLoop.Print ("usage: regkey <email> <key>");
				else
					Register (a [0], a [1]);
			});
		}

		// The licence store the sheet registers with.
		public NSObject Delegate { get; set; }

		public NSWindow FirstWindow { get; set; }

		public NSWindow RegWnd { get; private set; }

		public NSWindow LaunchWnd { get; private set; }

		public bool IsForlaunch { get; set; }

		// The sheet ends with RegistWndDidEndSheet:returnCode:contextInfo: sent to sender.
		public void ShowRegisterSheet (NSObject sender)
		{
			var sheet = IsForlaunch ? LaunchWnd : RegWnd;
			UpdateState ();
			NSApplication.SharedApplication.BeginSheet (sheet, FirstWindow, sender, new Selector ("RegistWndDidEndSheet:returnCode:contextInfo:"), IntPtr.Zero);
			MainLoop.Print ("registration: type regkey <email> <key>, or close " + sheet.Identifier);
		}

		public void UpdateState ()
		{
			bool registered = Delegate != null && Runtime.Send<bool> (Delegate.Handle, Selector.GetHandle ("isRegistered"));
			MainLoop.Print ("registration: " + (registered ? "registered" : "not registered"));
		}

		void Register (string email, string key)
		{
			if (Delegate != null && Runtime.Send<bool> (Delegate.Handle, Selector.GetHandle ("registerEmail:sn:"), NSString.CreateNative (email), NSString.CreateNative (key)))
				NSNotificationCenter.DefaultCenter.PostNotificationName ("RegistrationDidChanged", this);
		}

		// Closing the window ends its sheet, or the modal run it is shown in.
		void SheetWillClose (object sender, EventArgs e)
		{
			var window = (NSWindow) ((NSNotification) sender).Object;
			var app = NSApplication.SharedApplication;
			if (app.ModalWindow == window)
				app.StopModal ();
			else
				app.EndSheet (window, 0);
		}

		public void ClickSupportURL (NSObject sender)
		{
			MainLoop.Print ("registration: the support page is not reached from this machine");
		}

		public void ClickHelpOnlineURL (NSObject sender)
		{
			MainLoop.Print ("registration: the online help is not reached from this machine");
		}

		public void ClickBuyURL (NSObject sender)
		{
			MainLoop.Print ("registration: the store is not reached from this machine");
		}
	}
}
