// Stand-in for MonoMac.AppKit.NSWindow: a window of the console. Each window has a name (Identifier); its
// showing, hiding, closing and new titles are printed. Typed "windows" lists them, "close <name>" closes one
// as its close button would (WillClose is raised with the notification as sender, as MonoMac does).
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSWindow : NSObject
	{
		static readonly List<NSWindow> windows = new List<NSWindow> ();
		string title;

		static NSWindow ()
		{
			MainLoop.AddCommand ("windows", "", a => {
				foreach (var w in Windows)
					MainLoop.Print ("window " + w.Identifier + (w.IsVisible ? " (shown)" : "") + ": " + w.Title);
			});
			MainLoop.AddCommand ("close", "<window>", a => {
				var w = Windows.FirstOrDefault (x => a.Length > 0 && x.Identifier == a [0]);
				if (w == null)
					MainLoop.Print ("no window " + string.Join (" ", a));
				else
					w.Close ();
			});
		}

		public NSWindow (string identifier)
		{
			Identifier = identifier;
			title = identifier;
			lock (windows)
				windows.Add (this);
		}

		static List<NSWindow> Windows {
			get { lock (windows) return windows.ToList (); }
		}

		public string Identifier { get; private set; }

		public bool IsVisible { get; private set; }

		public NSWindow AttachedSheet { get; internal set; }

		public event EventHandler WillClose;

		public string Title {
			get { return title; }
			set {
				title = value;
				MainLoop.Print ("window " + Identifier + ": title \"" + value + "\"");
			}
		}

		public void Center ()
		{
		}

		public void MakeKeyAndOrderFront (NSObject sender)
		{
			IsVisible = true;
			MainLoop.Print ("window " + Identifier + " shown: " + Title);
		}

		public void OrderOut (NSObject sender)
		{
			if (IsVisible)
				MainLoop.Print ("window " + Identifier + " hidden");
			IsVisible = false;
		}

		// As AppKit does, the application may end when its last window closes.
		public void Close ()
		{
			var handler = WillClose;
			if (handler != null)
				handler (new NSNotification ("NSWindowWillCloseNotification", this), EventArgs.Empty);
			IsVisible = false;
			MainLoop.Print ("window " + Identifier + " closed");
			var app = NSApplication.SharedApplication;
			if (!Windows.Any (w => w.IsVisible) && app.Delegate != null && app.Delegate.ApplicationShouldTerminateAfterLastWindowClosed (app))
				app.Terminate (this);
		}
	}
}
