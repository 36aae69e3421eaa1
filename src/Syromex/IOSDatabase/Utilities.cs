using System;
using Syromex.IOSDatabase.Photos;

namespace Syromex.IOSDatabase
{
    /// <summary>
    /// Date helpers of the iOS databases.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Seconds since 2001-01-01, the reference date Calendar.sqlitedb stores its times in.
        /// </summary>
        public static long ConvertToIOSDate(DateTime time)
        {
            return IOSUtils.DateTimeTo2001(time);
        }
    }
}
