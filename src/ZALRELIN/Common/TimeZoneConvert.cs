using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Time zone conversion through the converter the program sets at its start, or through the
    /// system's zone database (zone names such as "Europe/Berlin") when none is set.
    /// </summary>
    public static class TimeZoneConvert
    {
        private static ITimeZoneConvert converter;

        public static void InitializeConverter(ITimeZoneConvert timeZoneConverter)
        {
            converter = timeZoneConverter;
        }

        /// <summary>
        /// utcTime is left as it was when the conversion fails.
        /// </summary>
        public static bool ConvertTimeToUTC(DateTime time, string timezone, ref DateTime utcTime)
        {
            DateTime result;
            if (converter != null)
            {
                if (!converter.ConvertTimeToUTC(time, timezone, out result))
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(timezone);
                    result = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), zone);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            utcTime = result;
            return true;
        }
    }
}
