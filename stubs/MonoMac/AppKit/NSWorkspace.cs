// Stand-in for MonoMac.AppKit.NSWorkspace: opening a URL or another application is printed, not done
// (nothing leaves this machine, and the Mac applications named are not here).
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSWorkspace : NSObject
	{
		public static readonly NSWorkspace SharedWorkspace = new NSWorkspace ();

		public bool OpenUrl (NSUrl url)
		{
			MainLoop.Print ("workspace: open " + url.AbsoluteString);
			return true;
		}

		public bool LaunchApplication (string application)
		{
			MainLoop.Print ("workspace: no application " + application);
			return false;
		}
	}
}
