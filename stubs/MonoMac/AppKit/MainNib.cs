// Stand-in for the program's main nib (MainMenu.xib, not in the project): the main menu, with the items whose
// actions the application delegate implements or looks up (about, support, quit, twitter...). Typed "menu"
// lists the shown items, "menu <number>" clicks one.
using System.Linq;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	static class MainNib
	{
		internal static NSMenu MainMenu (NSApplication app)
		{
			NSObject owner = app.Delegate;
			var menu = new NSMenu ("MainMenu");
			menu.AddItem (Submenu ("Application",
				Item ("About", "clickAboutMenuItem:", owner),
				Item ("Check for Updates", "clickCheckUpdateMenuItem:", owner),
				Item ("Preferences", "clickPreferencesMenuItem:", owner),
				Item ("Register", "clickRegisterMenuItem:", owner),
				Item ("Buy", "clickOrderMenuItem:", owner),
				Item ("Quit", "terminate:", app)));
			menu.AddItem (Submenu ("Help",
				Item ("Support", "clickSupportMenuItem:", null),
				Item ("Online Help", "clickOnlineHelpMenuItem:", owner),
				Item ("FAQ", "clickFAQMenuItem:", owner),
				Item ("Feedback", "clickFeedbackMenuItem:", owner),
				Item ("Live Chat", "clickLiveChatMenuItem:", owner),
				Item ("Write a Review", "clickReviewMenuItem:", owner),
				Item ("Twitter", "clickBecomeTwitterFansMenuItem:", owner),
				Item ("Facebook", "clickViewFacebookMenuItem:", owner)));
			MainLoop.AddCommand ("menu", "[number]", a => {
				var shown = menu.ItemArray ().SelectMany (m => m.Submenu.ItemArray ()).Where (i => !i.Hidden).ToList ();
				int n;
				if (a.Length > 0 && int.TryParse (a [0], out n) && n >= 1 && n <= shown.Count)
					shown [n - 1].Click ();
				else
					for (int i = 0; i < shown.Count; i++)
						MainLoop.Print ("menu " + (i + 1) + ": " + shown [i].Title);
			});
			return menu;
		}

		static NSMenuItem Submenu (string title, params NSMenuItem [] items)
		{
			var sub = new NSMenu (title);
			foreach (var item in items)
				sub.AddItem (item);
			return new NSMenuItem (title) { Submenu = sub };
		}

		static NSMenuItem Item (string title, string action, NSObject target)
		{
			return new NSMenuItem (title) { Action = new Selector (action), Target = target };
		}
	}
}
