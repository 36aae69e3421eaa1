// Stand-in for MonoMac.Foundation.NSNumber.
using System;
using System.Globalization;

namespace MonoMac.Foundation
{
	public class NSNumber : NSObject
	{
		readonly object value;

		public NSNumber (int value) { this.value = value; }
		public NSNumber (long value) { this.value = value; }
		public NSNumber (double value) { this.value = value; }
		public NSNumber (bool value) { this.value = value; }

		/// <summary>
		/// For a double this rounds to nearest (2.7 gives 3) and throws on overflow, where Cocoa's
		/// intValue truncates 2.7 to 2.
		/// </summary>
		public int IntValue { get { return Convert.ToInt32 (value); } }
		public long Int64Value { get { return Convert.ToInt64 (value); } }
		public double DoubleValue { get { return Convert.ToDouble (value); } }
		public bool BoolValue { get { return Convert.ToBoolean (value); } }

		public string StringValue {
			get { return value is bool ? ((bool) value ? "1" : "0") : Convert.ToString (value, CultureInfo.InvariantCulture); }
		}

		public override string Description {
			get { return StringValue; }
		}

		public override bool Equals (object obj)
		{
			return obj is NSNumber && ((NSNumber) obj).StringValue == StringValue;
		}

		public override int GetHashCode ()
		{
			return StringValue.GetHashCode ();
		}
	}
}
