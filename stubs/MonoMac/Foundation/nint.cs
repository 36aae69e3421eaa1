// Stand-in for the native-sized integer that the program's exported sheet callbacks take (context info).
namespace System
{
	public struct nint
	{
		readonly long value;

		public nint (long value)
		{
			this.value = value;
		}

		public static implicit operator long (nint v) { return v.value; }
		public static implicit operator nint (int v) { return new nint (v); }
		public static explicit operator nint (long v) { return new nint (v); }
		public static explicit operator nint (IntPtr v) { return new nint ((long) v); }

		public override string ToString ()
		{
			return value.ToString ();
		}
	}
}
