// Stand-in for MonoMac.Foundation.NSThread: the main thread (the stand-in's run loop, see AppKit/MainLoop.cs)
// or another thread, whose performed selectors run on the thread pool.
namespace MonoMac.Foundation
{
	public class NSThread : NSObject
	{
		public static readonly NSThread MainThread = new NSThread ();
	}
}
