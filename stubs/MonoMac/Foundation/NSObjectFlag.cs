// Stand-in for MonoMac.Foundation.NSObjectFlag: asks NSObject's constructor to allocate without init.
namespace MonoMac.Foundation
{
	public class NSObjectFlag
	{
		public static readonly NSObjectFlag Empty = new NSObjectFlag ();

		NSObjectFlag ()
		{
		}
	}
}
