// Stand-in for the updater, Product.Sparkle.SUUpdater (the binding of the Sparkle framework, not in the
// project): no update feed is reached from this machine, so a check finds no update.
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Product.Sparkle
{
	public class SUUpdater : NSObject
	{
		public NSObject Delegate { get; set; }

		public bool AutomaticallyChecksForUpdates { get; set; }

		public double UpdateCheckInterval { get; set; }

		public void CheckForUpdates (NSObject sender)
		{
			MainLoop.Print ("updater: no update");
		}
	}
}
