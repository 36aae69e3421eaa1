// Stand-in for MonoMac.AppKit.NSWindowDelegate: the window delegate protocol (the program only derives from it).
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	[Model]
	[Register ("NSWindowDelegate", true)]
	public class NSWindowDelegate : NSObject
	{
	}
}
