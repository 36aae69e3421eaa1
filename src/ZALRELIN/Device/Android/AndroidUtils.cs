/*
 * Static helpers for talking to an Android device. They convert DateTime values to and from Unix
 * epoch counts in seconds or milliseconds, TimeSpan values to and from strings such as P30S or
 * P2D, and Size values to and from strings such as 480*800. They also join and normalize
 * forward-slash device paths, fit an image size into a rectangle, and map protocol states onto
 * sync results and media actions. Apart from the shared epoch field the methods hold no state, and
 * most parsers return a neutral value (zero, MinValue, Size.Empty or an empty string) for bad
 * input.
 */
using System;
using System.Text;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;
using System.Drawing;

namespace ZALRELIN.Device.Android
{
    static class AndroidUtils
    {
        /// <summary>
        /// Unix epoch origin shared by every epoch conversion below; its Kind is Unspecified, so
        /// the callers convert to or from UTC themselves around the arithmetic.
        /// </summary>
        private readonly static DateTime originalDateTime = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// Extension method that upper-cases only a lowercase first character, so "android" becomes
        /// "Android"; null, empty or already capitalized input is returned as the same reference.
        /// </summary>
        public static string UpperFirstLetter(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (char.IsLower(value[0])){
                    StringBuilder builder = new StringBuilder(value);
                    builder[0] = char.ToUpper(value[0]);
                    return builder.ToString();
                }
            }
            return value;
        }

        /// <summary>
        /// Milliseconds since the epoch, truncated by the long cast; DateTime.MinValue means "no
        /// date" and maps to 0, which UTCToDateTime maps back to MinValue.
        /// </summary>
        public static long DateTimeToUTC(DateTime vDate)
        {
            if (vDate != DateTime.MinValue) {
                // ToUniversalTime leaves Utc values alone and treats Local or Unspecified values
                // as local time.
                vDate = vDate.ToUniversalTime();
                DateTime defaultDate = originalDateTime;
                return (long)((TimeSpan)(vDate - defaultDate)).TotalMilliseconds;
            }
            else {
                return 0;
            }
        }

        /// <summary>
        /// Accepts seconds or milliseconds: a positive value up to 9999999999 is read as seconds
        /// and scaled, so 1600000000 becomes 1600000000000 ms, while larger or negative values are
        /// used as milliseconds. Zero, or a value past the maximum DateTime, gives MinValue; the
        /// result is in local time.
        /// </summary>
        public static DateTime UTCToDateTime(double seconds)
        {
            if (seconds != 0) {
                if (seconds <= 9999999999.0 && seconds > 0)
                    seconds *= 1000;
                DateTime dt = originalDateTime;
                DateTime max = new DateTime(9999, 12, 31, 23, 59, 59);
                // Guards AddMilliseconds, which throws ArgumentOutOfRangeException when the result
                // would pass the maximum DateTime.
                if ((max - originalDateTime).TotalMilliseconds >= seconds) {
                    return dt.AddMilliseconds(seconds).ToLocalTime();
                }
            }
            return DateTime.MinValue;
        }
        /// <summary>
        /// Same as UTCToDateTime except that the value is always read as epoch seconds, with no
        /// millisecond detection.
        /// </summary>
        public static DateTime UTCToDateTimeAddSeconds(double seconds)
        {
            if (seconds != 0)
            {
                DateTime dt = originalDateTime;
                DateTime max = new DateTime(9999, 12, 31, 23, 59, 59);
                if ((max - originalDateTime).TotalSeconds >= seconds)
                {
                    return dt.AddSeconds(seconds).ToLocalTime();
                }
            }
            return DateTime.MinValue;
        }


        /// <summary>
        /// Seconds counterpart of DateTimeToUTC: MinValue maps to 0, and other values are truncated
        /// to whole seconds.
        /// </summary>
        public static long DateTimeToUTCSeconds(DateTime vDate)
        {
            if (vDate != DateTime.MinValue) {
                vDate = vDate.ToUniversalTime();
                DateTime defaultDate = originalDateTime;
                return (long)((TimeSpan)(vDate - defaultDate)).TotalSeconds;
            }
            else {
                return 0;
            }
        }

        /// <summary>
        /// Integer variant: values above 9999999999 are taken as milliseconds and divided down, so
        /// 1600000000123 becomes 1600000000, and the result is added as seconds. If AddSeconds
        /// throws because the result is out of range, the value, already divided if it was large,
        /// is retried as milliseconds. Zero gives MinValue.
        /// </summary>
        public static DateTime AutoUTCToDateTime(long seconds)
        {
            if (seconds != 0) {
                DateTime utc;
                try {
                    if (seconds > 9999999999) { seconds /= 1000; }
                    DateTime defaultDate = originalDateTime;
                    utc = defaultDate.AddSeconds(seconds);
                }
                catch (ArgumentOutOfRangeException) {
                    DateTime defaultDate = originalDateTime;
                    utc = defaultDate.AddMilliseconds(seconds);

                }
                return utc.ToLocalTime();
            }
            else {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Reads P&lt;integer&gt;S or P&lt;integer&gt;D, so "P90S" gives 90 seconds and "P2D" gives
        /// two days. Strings of two characters or fewer, other suffixes and digits that int.Parse
        /// rejects all end as TimeSpan.Zero, because the exception is swallowed.
        /// </summary>
        public static TimeSpan DurationFromString(string str)
        {
            try {
                if (!string.IsNullOrEmpty(str)) {
                    if (str.Length > 2) {
                        if (str[0] == 'P') {
                            switch (str[str.Length - 1]) {
                                case 'S':
                                    // The substring is everything between the leading P and the
                                    // trailing unit letter.
                                    return TimeSpan.FromSeconds(int.Parse(str.Substring(1, str.Length - 2)));
                                case 'D':
                                    return TimeSpan.FromDays(int.Parse(str.Substring(1, str.Length - 2)));
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Writes seconds only. Zero, MinValue and MaxValue give null, and because TotalSeconds is
        /// a double a 1.5 s duration is written as P1.5S.
        /// </summary>
        public static string DurationToString(TimeSpan duration)
        {
            if (duration == TimeSpan.Zero || duration == TimeSpan.MinValue || duration == TimeSpan.MaxValue)
                return null;
            return string.Format("P{0}S", duration.TotalSeconds);
        }

        public static string ResolutionToString(Size value)
        {
            return string.Format("{0}*{1}", value.Width, value.Height);
        }

        /// <summary>
        /// Splits on *, x or X and trims each part, so "1280 x 720" gives 1280 by 720. Parts after
        /// the second are ignored; fewer than two parts, or non-numeric ones, give Size.Empty.
        /// </summary>
        public static Size ResolutionFromString(string value)
        {
            if (!string.IsNullOrEmpty(value)) {
                string[] sizes = value.Split('*', 'x', 'X');
                if (sizes.Length >= 2) {
                    try {
                        return new Size(int.Parse(sizes[0].Trim()), int.Parse(sizes[1].Trim()));
                    }
                    catch (Exception) {
                    }
                }
            }
            return Size.Empty;
        }

        /// <summary>
        /// Text before the last slash, so "/sdcard/DCIM/a.jpg" gives "/sdcard/DCIM". A path with no
        /// slash, or whose only slash is at index 0 such as "/sdcard", gives an empty string rather
        /// than "/".
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            if (!string.IsNullOrEmpty(path)) {
                int index = path.LastIndexOf('/');
                if (index > 0) {
                    return path.Substring(0, index);
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 只可用于拼接Android路径 (Windows上使用Path.Combile())
        /// </summary>
        public static string PathCombile(string path, string path2)
        {
            // Both parts are normalized first so the separator checks below see device-style
            // slashes.
            path = PathRepaceDirectorySeperatorChars(path);
            path2 = PathRepaceDirectorySeperatorChars(path2);
            if (!string.IsNullOrEmpty(path)) {
                if (!string.IsNullOrEmpty(path2)) {
                    //在 path[length-1]和 path2[0]之间加上了一个 /
                    if (path[path.Length - 1] != '/' && path2[0] != '/') {
                        return path + '/' + path2;
                    }
                    //去掉 path[length-1]和 path[0] 之间重复的 /
                    else if (path[path.Length - 1] == '/') {
                        if (path2[0] == '/') {
                            // Both sides have one, so one is dropped: "a/" and "/b" give "a/b".
                            return path.Substring(0, path.Length - 1) + path2;
                        }
                    }
                    // Exactly one side supplies the separator, so the parts are simply
                    // concatenated.
                    return path + path2;
                }
                // An empty second part returns the first part; an empty first part returns the
                // second, even if it is null.
                return path;
            }
            return path2;
        }

        public static string PathRepaceDirectorySeperatorChars(string path)
        {
            if (!string.IsNullOrEmpty(path)) {
                return path.Replace('\\', '/');
            }
            return path;
        }

        /// <summary>
        /// Places a width by height image inside rect. Without stretch the natural size is kept,
        /// unless proportional is set and the image overflows the box; then it is shrunk while
        /// keeping its ratio. Stretch with proportional scales to the largest same-ratio size that
        /// fits, and stretch without it, or with a non-positive dimension, fills the box. Center
        /// puts the result in the middle of rect; otherwise it sits at the top-left corner.
        /// </summary>
        public static Rectangle CalcDestRect(Rectangle rect, int width, int height, bool stretch, bool proportional, bool center)
        {
            int destWidth = width;
            int destHeight = height;
            int maxWidth = rect.Width;
            int maxHeight = rect.Height;
            bool needStretch = proportional && (destWidth > maxWidth || destHeight > maxHeight);
            if (stretch || needStretch) {
                if (proportional && destWidth > 0 && destHeight > 0) {
                    double proportion = (double)destWidth / (double)destHeight;
                    // Landscape fits the width first: 800x400 into 400x300 gives ratio 2, so width
                    // 400 and height 200. If the height still overflows, it is fitted to the
                    // height instead.
                    if (destWidth > destHeight) {
                        destWidth = maxWidth;
                        destHeight = (int)(maxWidth / proportion);
                        if (destHeight > maxHeight) {
                            destHeight = maxHeight;
                            destWidth = (int)(maxHeight * proportion);
                        }
                    }
                    else {
                        // Portrait or square fits the height first: 300x600 into 400x400 gives
                        // ratio 0.5, so height 400 and width 200.
                        destHeight = maxHeight;
                        destWidth = (int)(maxHeight * proportion);
                        if (destWidth > maxWidth) {
                            destWidth = maxWidth;
                            destHeight = (int)(maxWidth / proportion);
                        }
                    }
                }
                else {
                    destWidth = maxWidth;
                    destHeight = maxHeight;
                }
            }
            // Truncation can give zero for thin images (1000x1 fitted to width 100 gives height
            // 0), so zero is raised to 1.
            destWidth = destWidth != 0 ? destWidth : 1;
            destHeight = destHeight != 0 ? destHeight : 1;
            if (center) {
                // Integer halving puts any odd leftover pixel on the right or bottom.
                return new Rectangle(rect.Left + (maxWidth - destWidth) / 2, rect.Top + (maxHeight - destHeight) / 2, destWidth, destHeight);
            }
            else {
                return new Rectangle(rect.Left, rect.Top, destWidth, destHeight);
            }
        }

        /// <summary>
        /// Maps response to Succeed, error to Failed and timeout to Timeout; any other state stays
        /// UnkownError.
        /// </summary>
        public static SyncResult ConvertIQResponseStateToSyncResult(IQResponseType state)
        {
            SyncResult result = SyncResult.UnkownError;
            switch (state) {
                case IQResponseType.response:
                    result = SyncResult.Succeed;
                    break;
                case IQResponseType.error:
                    result = SyncResult.Failed;
                    break;
                case IQResponseType.timeout:
                    result = SyncResult.Timeout;
                    break;
            }
            return result;
        }

        /// <summary>
        /// New maps to add, Modified to update and Deleted to remove; any other state gives none.
        /// </summary>
        public static MediaAction DataItemStateToMediaAction(DataItemState state)
        {
            switch (state) {
                case DataItemState.New:
                    return MediaAction.add;
                case DataItemState.Modified:
                    return MediaAction.update;
                case DataItemState.Deleted:
                    return MediaAction.remove;
            }
            return MediaAction.none;
        }
    }
}
