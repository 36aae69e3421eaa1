using System;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.CoreGraphics;
using MonoMac.AudioUnit;
using MonoMac.AudioToolbox;

using ZALRELIN.Common;

namespace MobileTrans
{
	public class OCTimeZoneConverter : ITimeZoneConvert
	{
        public OCTimeZoneConverter()
        {

        }

        #region ITimeZoneConvert implementation

        /// <summary>
        /// Shifts the time back by the named zone's current offset, e.g. 10:00 with an offset of +28800
        /// s gives 02:00. Returns false, with utcTime set to now, if the lookup or subtraction throws.
        /// </summary>
        public bool ConvertTimeToUTC(DateTime time, string timezone, out DateTime utcTime)
        {
            bool isConverted = false;
            utcTime = DateTime.UtcNow;
            try
            {
                var timeZone = NSTimeZone.FromName(timezone);
                utcTime = time.AddSeconds(-timeZone.GetSecondsFromGMT);
                isConverted = true;
            }
            catch
            {
                isConverted = false;
            }
            return isConverted;
        }

        #endregion
        
	}
}
