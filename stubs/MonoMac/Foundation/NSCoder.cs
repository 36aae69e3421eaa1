// Stand-in for MonoMac.Foundation.NSCoder: named by the bindings' initWithCoder: constructors only.
namespace MonoMac.Foundation
{
	public class NSCoder : NSObject
	{
	}
}
