// Stand-in for MonoMac.AppKit.NSMenuItem: a menu item sends its action to its target (a null target: the
// first responder, here the application's delegate).
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	public class NSMenuItem : NSObject
	{
		public NSMenuItem (string title)
		{
			Title = title;
		}

		public string Title { get; set; }

		public bool Hidden { get; set; }

		public NSMenu Submenu { get; set; }

		public bool HasSubmenu {
			get { return Submenu != null; }
		}

		public NSObject Target { get; set; }

		public Selector Action { get; set; }

		internal void Click ()
		{
			var target = Target ?? NSApplication.SharedApplication.Delegate;
			if (target != null && Runtime.RespondsToSelector (target.Handle, Action.Name))
				Runtime.Send (target.Handle, Action.Handle, Handle);
			else
				MainLoop.Print ("menu: nothing answers " + Action.Name);
		}
	}
}
