// Stand-in for MonoMac.AppKit.NSApplicationDelegate: the application's delegate protocol.
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Model]
	[Register ("NSApplicationDelegate", true)]
	public class NSApplicationDelegate : NSObject
	{
		public virtual void WillFinishLaunching (NSNotification notification)
		{
		}

		public virtual void FinishedLaunching (NSObject notification)
		{
		}

		public virtual void WillTerminate (NSNotification notification)
		{
		}

		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender)
		{
			return false;
		}
	}
}
