using System;

namespace ZALRELIN.Common
{
    public interface ITimeZoneConvert
    {
        /// <summary>
        /// The UTC time of a local time in the named zone; false when the zone is not known.
        /// </summary>
        bool ConvertTimeToUTC(DateTime time, string timezone, out DateTime utcTime);
    }
}
