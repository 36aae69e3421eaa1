// Stand-in for MonoMac.Foundation.NSDate: a point in time.
using System;

namespace MonoMac.Foundation
{
	public class NSDate : NSObject
	{
		readonly DateTime value;

		NSDate (DateTime value)
		{
			this.value = value.ToUniversalTime ();
		}

		public static NSDate Now {
			get { return new NSDate (DateTime.UtcNow); }
		}

		public static explicit operator DateTime (NSDate d)
		{
			return d.value;
		}

		public static explicit operator NSDate (DateTime dt)
		{
			return new NSDate (dt);
		}

		public override string Description {
			// This gives "2001-01-01 00:00:00Z", where Cocoa writes the offset as "+0000".
			get { return value.ToString ("u"); }
		}
	}
}
