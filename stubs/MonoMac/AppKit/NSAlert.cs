// Stand-in for MonoMac.AppKit.NSAlert: an alert of the console. Running it prints its text and buttons on one
// line and reads the answer: a button's number or title, or an empty line for the default button. Buttons
// answer as the classic alert's do: default 1, alternate 0, other -1. At the end of the input: 0 (or 1 when
// the alert has no alternate button).
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSAlert : NSObject
	{
		readonly List<Tuple<int, string>> buttons = new List<Tuple<int, string>> ();
		NSWindow window;

		public string MessageText { get; set; }

		public string InformativeText { get; set; }

		public NSWindow Window {
			get { return window ?? (window = new NSWindow ("alert")); }
		}

		public static NSAlert WithMessage (string message, string defaultButton, string alternateButton, string otherButton, string full)
		{
			var alert = new NSAlert { MessageText = message, InformativeText = full };
			alert.buttons.Add (Tuple.Create (1, defaultButton ?? "OK"));
			if (alternateButton != null)
				alert.buttons.Add (Tuple.Create (0, alternateButton));
			if (otherButton != null)
				alert.buttons.Add (Tuple.Create (-1, otherButton));
			return alert;
		}

		public int RunModal ()
		{
			if (buttons.Count == 0)
				buttons.Add (Tuple.Create (1, "OK"));
			MainLoop.Print ("alert: " + MessageText + (string.IsNullOrEmpty (InformativeText) ? "" : " - " + InformativeText)
				+ "  " + string.Join ("  ", buttons.Select (b => "[" + b.Item1 + "] " + b.Item2)));
			while (true) {
				var line = MainLoop.ReadLine ();
				if (line == null)
					return buttons.Any (b => b.Item1 == 0) ? 0 : 1;
				line = line.Trim ();
				if (line.Length == 0)
					return 1;
				var b = buttons.FirstOrDefault (x => x.Item1.ToString () == line || string.Equals (x.Item2, line, StringComparison.OrdinalIgnoreCase));
				if (b != null)
					return b.Item1;
				MainLoop.Print ("answer " + string.Join (" or ", buttons.Select (x => x.Item1.ToString ())));
			}
		}

		public int RunSheetModal (NSWindow window)
		{
			return RunModal ();
		}
	}
}
