// Stand-in for MonoMac.Foundation.NSMutableArray.
namespace MonoMac.Foundation
{
	public class NSMutableArray : NSArray
	{
		public void Add (NSObject obj)
		{
			// A null is added here, where Cocoa raises for nil.
			Items.Add (obj);
		}
	}
}
