// Stand-in for MonoMac.Foundation.NSString: an immutable string object, equal to another of the same text.
using System;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	public class NSString : NSObject
	{
		readonly string value;

		public NSString (string str)
		{
			value = str ?? throw new ArgumentNullException ("str");
		}

		public int Length {
			get { return value.Length; }
		}

		public static IntPtr CreateNative (string str)
		{
			return str == null ? IntPtr.Zero : new NSString (str).Handle;
		}

		public static void ReleaseNative (IntPtr handle)
		{
			Runtime.Forget (handle);
		}

		public static string FromHandle (IntPtr handle)
		{
			var s = Runtime.GetNSObject (handle) as NSString;
			return s == null ? null : s.value;
		}

		public override string Description {
			get { return value; }
		}

		public override bool Equals (object obj)
		{
			return obj is NSString && ((NSString) obj).value == value;
		}

		public override int GetHashCode ()
		{
			return value.GetHashCode ();
		}

		public static implicit operator string (NSString str)
		{
			return str == null ? null : str.value;
		}

		public static explicit operator NSString (string str)
		{
			return str == null ? null : new NSString (str);
		}
	}
}
