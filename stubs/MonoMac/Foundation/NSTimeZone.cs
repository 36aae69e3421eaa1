// Stand-in for MonoMac.Foundation.NSTimeZone: a named zone of the host's time zone database.
using System;

namespace MonoMac.Foundation
{
	public class NSTimeZone : NSObject
	{
		readonly TimeZoneInfo zone;

		NSTimeZone (TimeZoneInfo zone)
		{
			this.zone = zone;
		}

		// null when the host knows no zone of that name.
		public static NSTimeZone FromName (string tzName)
		{
			try {
				return new NSTimeZone (TimeZoneInfo.FindSystemTimeZoneById (tzName));
			} catch (TimeZoneNotFoundException) {
				return null;
			}
		}

		public int GetSecondsFromGMT {
			get { return (int) zone.GetUtcOffset (DateTime.UtcNow).TotalSeconds; }
		}
	}
}
