// Stand-in for MonoMac.Foundation.NSNotification: a named event and the object it is about.
namespace MonoMac.Foundation
{
	public class NSNotification : NSObject
	{
		public NSNotification (string name, NSObject obj)
		{
			Name = name;
			Object = obj;
		}

		public string Name { get; private set; }

		public NSObject Object { get; private set; }
	}
}
