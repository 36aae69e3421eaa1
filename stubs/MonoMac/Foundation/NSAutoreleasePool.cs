// Stand-in for MonoMac.Foundation.NSAutoreleasePool: the garbage collector frees the stand-in's objects.
namespace MonoMac.Foundation
{
	public class NSAutoreleasePool : NSObject
	{
	}
}
