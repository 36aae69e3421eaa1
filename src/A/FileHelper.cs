/*
 * Static helpers for converting timestamps in three epochs (1904, 1970 and 2001) to local DateTime
 * and back, reading typed values out of DataRow columns, hashing strings with SHA-1, joining
 * slash-separated paths and producing random names and IDs. The conversions treat
 * DateTime.MinValue and 0 as matching "no value" markers, so a missing date becomes 0 seconds and
 * 0 seconds becomes DateTime.MinValue again. Failures are mostly logged through Loger and turned
 * into these default values rather than thrown. The one piece of shared mutable state is s_IDList,
 * which GenerateUIDLong reads and extends on every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Data;
using ZALRELIN.Common;

namespace A
{
    internal static class FileHelper
    {
        #region Fields
        /// <summary>
        /// Alphabet that GetRandomCount draws its letters from by index.
        /// </summary>
        private static char[] chars = new[]{'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 
			'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'};

        /// <summary>
        /// Base instants for the three second-based timestamp formats handled below: 1904, 1970 and
        /// 2001, all in UTC so ToLocalTime applies the machine's offset exactly once.
        /// </summary>
        private static readonly DateTime epochUtc = new DateTime(1904, 1, 1, 0, 0, 0, 0,
            CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
        private static readonly DateTime epochUtc2 = new DateTime(1970, 1, 1, 0, 0, 0, 0,
            CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
        private static readonly DateTime epochUtc3 = new DateTime(2001, 1, 1, 0, 0, 0, 0,
    CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);

        /// <summary>
        /// Same instant as epochUtc2; used only by the millisecond-based conversion.
        /// </summary>
        private static readonly DateTime unixBaseDate = new DateTime(1970, 1, 1, 0, 0, 0, 0,
        CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
        /// <summary>
        /// Every value GenerateUIDLong has handed out in this process, kept so that a repeat is
        /// rejected; it only grows.
        /// </summary>
        private static List<long> s_IDList = new List<long>();
        #endregion


        #region Use the Unix timestamp (ms since 1970-1-1)
        /// <summary>
        /// Converts milliseconds since 1970 UTC to local time, mapping 0 and Int64.MinValue (the
        /// sentinel GetLongValue returns for null or bad cells) to DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertTimestampToLocalTime(long msSincce1970)
        {
            if (0 == msSincce1970 || msSincce1970 == Int64.MinValue)
            {
                return DateTime.MinValue;
            }

            //跟DateTime的MaxValue判断相等，使用DateTime.MaxValue会不工作。因为比较的是long型数值
            if (1000 * msSincce1970 * 10000 > Int64.MaxValue
                || 1000 * msSincce1970 * 10000 < Int64.MinValue)
            {
                return DateTime.MinValue;
            }

            // A value that passes the range check can still fall outside DateTime's range, for
            // example a huge negative count; AddMilliseconds then throws and the catch below maps
            // it to DateTime.MinValue.
            var dt = DateTime.MinValue;
            if (msSincce1970 != 0)
            {
                try
                {
                    dt = unixBaseDate.AddMilliseconds(msSincce1970).ToLocalTime();
                }
                catch (ArgumentOutOfRangeException)
                {
                    dt = DateTime.MinValue;
                }
            }
            else
            {
                return DateTime.MinValue;
            }

            return dt;
        }

        /// <summary>
        /// Picks the epoch from the magnitude: above one billion the value is read as seconds since
        /// 1970, otherwise as seconds since 2001. For example, 1.5e9 goes to
        /// ConvertTimestampToLocalTime2 and 5e8 goes to ConvertTimestampToLocalTime3.
        /// </summary>
        public static DateTime ConvertDoubleToDate(double secondSinceTime)
        {
            if (secondSinceTime > 1000000000)
            {
                return ConvertTimestampToLocalTime2(secondSinceTime);
            }
            return ConvertTimestampToLocalTime3(secondSinceTime);
        }
        #endregion

        #region Use the 1904 timestamp (  )
        /// <summary>
        /// Converts seconds since 1904 UTC to local time; GetDoubleValue is its inverse, and 0 or
        /// Int64.MinValue gives DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertTimestampToLocalTime(double time)
        {
            if (0 == time || time == (double)Int64.MinValue)
            {

                return DateTime.MinValue;
            }

            //跟DateTime的MaxValue判断相等，使用DateTime.MaxValue会不工作。因为比较的是long型数值
            if (1000 * time * 10000 > Int64.MaxValue
                || 1000 * time * 10000 < Int64.MinValue)
            {
                return DateTime.MinValue;
            }

            try
            {
                // AddSeconds throws ArgumentOutOfRangeException when the result leaves DateTime's
                // range; the catch logs it and returns DateTime.MinValue.
                DateTime dt = epochUtc.AddSeconds((double)time);

                return dt.ToLocalTime();

            }
            catch (Exception e)
            {
                Loger.WriteLine(String.Format("FileHelper.ConvertTimestampToLocalTime, Exception=[{0}], time=[{1}]",
                    e.StackTrace, (double)time), LogLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns the number of seconds from the 1904 epoch to date, including fractions, taken in
        /// UTC; DateTime.MinValue yields 0 so that it converts back to DateTime.MinValue.
        /// </summary>
        public static double GetDoubleValue(DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                return 0;
            }

            try
            {
                // ToUniversalTime first, because subtracting a local time from the UTC epoch would
                // ignore the offset and shift the result by it.
                var timeSpan = date.ToUniversalTime().Subtract(epochUtc);
                return timeSpan.TotalSeconds;
            }
            catch (Exception e)
            {
                Loger.WriteLine(String.Format("PlistHelper.GetDoubleValue, Exception=[{0}], date=[{1}]",
                    e.StackTrace, date), LogLevel.Error);
                return 0;
            }
        }
        #endregion

        #region Use the 1970 timestamp (  )!!!!  
        /// <summary>
        /// Same as the 1904 conversion but counts seconds from 1970 UTC; GetDoubleValue2 is its
        /// inverse.
        /// </summary>
        public static DateTime ConvertTimestampToLocalTime2(double time)
        {
            if (0 == time || time == (double)Int64.MinValue)
            {

                return DateTime.MinValue;
            }

            //跟DateTime的MaxValue判断相等，使用DateTime.MaxValue会不工作。因为比较的是long型数值
            if (1000 * time * 10000 > Int64.MaxValue
                || 1000 * time * 10000 < Int64.MinValue)
            {
                return DateTime.MinValue;
            }

            try
            {
                DateTime dt = epochUtc2.AddSeconds((double)time);

                return dt.ToLocalTime();

            }
            catch (Exception e)
            {
                Loger.WriteLine(String.Format("FileHelper.ConvertTimestampToLocalTime, Exception=[{0}], time=[{1}]",
                    e.StackTrace, (double)time), LogLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Seconds from 1970 UTC to date; DateTime.MinValue gives 0, matching the 0 check in
        /// ConvertTimestampToLocalTime2.
        /// </summary>
        public static double GetDoubleValue2(DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                return 0;
            }

            try
            {
                DateTime dtUtc = date.ToUniversalTime();
                var timeSpan = dtUtc.Subtract(epochUtc2);
                return timeSpan.TotalSeconds;
            }
            catch (Exception e)
            {
                Loger.WriteLine(String.Format("PlistHelper.GetDoubleValue, Exception=[{0}], date=[{1}]",
                    e.StackTrace, date), LogLevel.Error);
                return 0;
            }
        }
        #endregion

        #region Use the 2001 timestamp ( 55350 seconds     ) 
        /// <summary>
        /// Converts seconds since 2001 UTC to local time. Values above one billion have one billion
        /// subtracted first, so 1000000500 is read as 500 seconds past the 2001 epoch.
        /// </summary>
        public static DateTime ConvertTimestampToLocalTime3(double time)
        {
            var seconds = time;
            if (0 == time || time == (double)Int64.MinValue)
            {

                return DateTime.MinValue;
            }

            //跟DateTime的MaxValue判断相等，使用DateTime.MaxValue会不工作。因为比较的是long型数值
            if (1000 * time * 10000 > Int64.MaxValue
                || 1000 * time * 10000 < Int64.MinValue)
            {
                return DateTime.MinValue;
            }

            try
            {
                if (time > 1000000000)
                    seconds = time - 1000000000;
                DateTime dt = epochUtc3.AddSeconds((double)seconds);

                return dt.ToLocalTime();

            }
            catch (Exception e)
            {
                Loger.WriteLine(String.Format("FileHelper.ConvertTimestampToLocalTime, Exception=[{0}], time=[{1}]",
                    e.StackTrace, (double)seconds), LogLevel.Error);

                // If adding the value as seconds failed, it is retried as milliseconds; this call
                // sits outside any try, so an exception here reaches the caller.
                DateTime dt = epochUtc3.AddMilliseconds((double)seconds);

                return dt.ToLocalTime();
            }
        }

        /// <summary>
        /// Seconds from 2001 UTC to date; used by the offset overload GetDoubleValue(date,
        /// timezoneOffset).
        /// </summary>
        public static double GetDoubleValue3(DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                return 0;
            }

            try
            {
                DateTime dtUtc = date.ToUniversalTime();
                var timeSpan = dtUtc.Subtract(epochUtc3);
                return timeSpan.TotalSeconds;
            }
            catch (Exception e)
            {
                Loger.WriteLine(String.Format("PlistHelper.GetDoubleValue, Exception=[{0}], date=[{1}]",
                    e.StackTrace, date), LogLevel.Error);
                return 0;
            }
        }
        #endregion

        #region PublicFunction

        /// <summary>
        /// Behaves like ConvertTimestampToLocalTime(double) on the 1904 epoch, with the tick
        /// estimate computed once for both range comparisons.
        /// </summary>
        public static DateTime ConvertTimestampToLocalTime1904(double time)
        {
            if (0 == time || time == (double)Int64.MinValue)
                return DateTime.MinValue;

            double ticks = 1000 * time * 10000;
            if (ticks > Int64.MaxValue || ticks < Int64.MinValue)
                return DateTime.MinValue;

            try
            {
                return epochUtc.AddSeconds(time).ToLocalTime();
            }
            catch (Exception e)
            {
                Loger.WriteLine(String.Format("FileHelper.ConvertTimestampToLocalTime, Exception=[{0}], time=[{1}]",
                    e.StackTrace, time), LogLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// 2001-epoch seconds shifted by timezoneOffset seconds. The offset is skipped when the
        /// base value is 0, so DateTime.MinValue still yields 0 instead of a bare offset; for
        /// example, a base of 1000 with an offset of 3600 gives 4600.
        /// </summary>
        public static double GetDoubleValue(DateTime date, long timezoneOffset)
        {
            var value = GetDoubleValue3(date);
            if (value != 0)
                value += timezoneOffset;
            return value;
        }

        /// <summary>
        /// Keeps only the decimal digit characters, in order, and stops once four have been
        /// collected, so "a12b345" yields "1234" and then 1234. A string with no digits, or a null
        /// or empty one, gives 0.
        /// </summary>
        public static int ConvertStringToInteger(string strNumber)
        {
            if (string.IsNullOrEmpty(strNumber))
                return 0;

            try
            {
                string strfix = string.Empty;
                int fixlen = 0;

                int strLength = strNumber.Length;

                for (int i = 0; i < strLength; i++)
                {
                    if ((strNumber[i] >= '0') && (strNumber[i] <= '9'))
                    {
                        // fixlen counts the digits already kept; the check runs before appending,
                        // so at most four digits are ever taken and the value stays within
                        // 0..9999.
                        if (fixlen > 3)
                            break;

                        strfix += strNumber[i];
                        fixlen++;
                    }
                }

                if (string.IsNullOrEmpty(strfix))
                    return 0;

                return Convert.ToInt32(strfix);
            }
            catch (Exception e)
            {
                Loger.WriteLine(String.Format("PlistHelper.ConvertStringToInteger, Exception=[{0}], strNumber=[{1}]",
                    e.StackTrace, strNumber), LogLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Case-sensitive substring test, so "image/png" and "x-image" match but "IMAGE/PNG" does
        /// not; null or empty gives false.
        /// </summary>
        public static bool ContentTypeIsImage(string sContentType)
        {
            if (!string.IsNullOrEmpty(sContentType))
            {
                if (sContentType.Contains("image"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a four-letter string by picking indexes into chars with a Random seeded from a
        /// fresh Guid's hash, so calls made in quick succession do not share a time-based seed.
        /// </summary>
        public static string GetRandomCount()
        {
            StringBuilder str = new StringBuilder(4);
            Random ram = new Random(Guid.NewGuid().GetHashCode());
            for (int i = 0; i < 4; i++)
            {
                int ran = ram.Next(0, 25);
                // chars.GetValue returns a boxed char; Insert at position i appends, because the
                // builder already holds exactly i characters.
                str.Insert(i, chars.GetValue(ran));
            }
            return str.ToString();
        }

        /// <summary>
        /// Builds a 64-bit value from eight random bytes, adding each one and then shifting left by
        /// eight bits. It loops until it gets a value that is nonzero and not already in s_IDList,
        /// and records the accepted value there so it is never returned twice in this process.
        /// </summary>
        public static Int64 GenerateUIDLong()
        {
            Guid guValue = Guid.NewGuid();

            Random random = new Random(guValue.GetHashCode());
            Int64 value = 0;
            do
            {
                for (int i = 0; i < 8; ++i)
                {
                    value += random.Next(Int32.MaxValue) % 256;
                    value = value << 8;
                }

                if (!s_IDList.Contains(value) && 0 != value)
                {
                    s_IDList.Add(value);
                }
                else
                {
                    // Setting the value to 0 is what makes the do-while loop draw again, both for
                    // a duplicate and for a zero result.
                    value = 0;
                }

            } while (0 == value);

            return value;
        }

        /// <summary>
        /// Same byte-and-shift construction as GenerateUIDLong with four bytes, but without the
        /// zero or duplicate checks, so repeats are possible.
        /// </summary>
        public static Int32 GenerateUIDInt()
        {
            Guid guValue = Guid.NewGuid();
            Random random = new Random(guValue.GetHashCode());
            int value = 0;
            for (int i = 0; i < 4; ++i)
            {
                value += random.Next(Int32.MaxValue) % 256;
                value = value << 8;
            }
            return value;
        }

        //随机获取FileName
        public static string GenerateFileName()
        {
            // Random.Next(0, 99) gives 0..98, zero-padded to two digits: 7 becomes "IMG_07" and 42
            // becomes "IMG_42".
            string ret;
            Guid guValue = Guid.NewGuid();

            Random random = new Random(guValue.GetHashCode());
            int number = random.Next(0, 99);
            if (number >= 10)
                ret = "IMG_" + number.ToString();
            else
                ret = "IMG_0" + number.ToString();
            return ret;
        }

        //根据数值随机获取FileName
        public static string GenerateFileName(int count)
        {
            // Draws 0..98 and reduces it modulo count, so names stay below count: with count 20, a
            // draw of 57 gives 17 and "IMG_17". count must be nonzero, because zero throws
            // DivideByZeroException.
            string ret;
            Guid guValue = Guid.NewGuid();

            Random random = new Random(guValue.GetHashCode());
            int number = random.Next(0, 99);

            number = number % count;
            if (number < 10)
                ret = "IMG_0" + number.ToString();
            else
                ret = "IMG_" + number.ToString();
            return ret;
        }
        /// <summary>
        /// SHA-1 of the UTF-16 little-endian bytes of strValue; it differs from
        /// GetSHA1HashFromStringUtf8 for the same text.
        /// </summary>
        public static string GetSHA1HashFromStringUnicode(string strValue)
        {
            return GetSHA1HashFromString(strValue, Encoding.Unicode);
        }

        //根据字符串计算SHA1
        public static string GetSHA1HashFromString(string strValue, Encoding encoding)
        {
            // Encodes the string with the given encoding, hashes the bytes and writes each of the
            // 20 hash bytes as two lowercase hex digits, giving a 40-character string; a null
            // strValue makes GetBytes throw.
            using (var sha1Obj = new SHA1Managed())
            {
                byte[] buffer = sha1Obj.ComputeHash(encoding.GetBytes(strValue));
                StringBuilder sbHashValue = new StringBuilder(buffer.Length);
                foreach (byte b in buffer)
                    sbHashValue.AppendFormat("{0:x2}", b);

                return sbHashValue.ToString();
            }
        }

        //附加路径
        public static string ConcatePath(string sFirstPart, string sSecondPart)
        {
            // Joins two parts with exactly one '/' at the join: "a/" + "/b" drops one slash, "a" +
            // "b" inserts one, and "a/" + "b" or "a" + "/b" are joined as they are, all giving
            // "a/b". An empty or null first part returns the second part unchanged, and an empty
            // second part returns the first.
            if (!String.IsNullOrEmpty(sFirstPart))
            {
                if (!String.IsNullOrEmpty(sSecondPart))
                {
                    if (sFirstPart[sFirstPart.Length - 1] == '/'
                        && sSecondPart[0] == '/')
                    {
                        return sFirstPart.Substring(0, sFirstPart.Length - 1) + sSecondPart;
                    }
                    else if ((sFirstPart[sFirstPart.Length - 1] != '/')
                        && (sSecondPart[0] != '/'))
                        return sFirstPart + "/" + sSecondPart;
                    else
                        return sFirstPart + sSecondPart;
                }
                else
                    return sFirstPart;
            }
            else
                return sSecondPart;
        }

        //删除文件
        public static void DeleteFile(string sPath)
        {
            // Checks for the file before deleting it; I/O or permission errors are logged and
            // swallowed, so the caller cannot tell whether the delete happened.
            try
            {
                if (File.Exists(sPath))
                    File.Delete(sPath);
            }
            catch (Exception ex)
            {
                Loger.Write("I/O operation failure!--------Exception:", ex);
            }
        }

        /// <summary>
        /// Same hex SHA-1 output as GetSHA1HashFromString, with the text encoded as UTF-8.
        /// </summary>
        public static string GetSHA1HashFromStringUtf8(string strValue)
        {

            using (var sha1Obj = new SHA1Managed())
            {
                byte[] buffer = sha1Obj.ComputeHash(Encoding.UTF8.GetBytes(strValue));
                StringBuilder sbHashValue = new StringBuilder(buffer.Length);

                foreach (byte b in buffer)
                    sbHashValue.AppendFormat("{0:x2}", b);

                return sbHashValue.ToString();
            }
        }
        #endregion

        #region IFileDBDao的扩展方法组

        //获取blob类型的值,
        public static byte[] GetBlobValue(DataRow dataRow, string fieldName)
        {
            // Returns the cell only when it holds a byte array; DBNull or any other type gives
            // null. dataRow[fieldName] throws if the column does not exist.
            byte[] ret = null;
            var data = dataRow[fieldName];
            if (data is byte[])
                ret = (byte[])data;
            return ret;
        }

        //获取int类型的值
        public static int GetIntValue(DataRow dataRow, string fieldName)
        {
            // DBNull and conversion failures both give Int32.MinValue, so callers test for that
            // sentinel and not for 0, which can be a real stored value.
            int ret = 0;
            object data = dataRow[fieldName];
            if (!(data is DBNull))
            {
                try
                {
                    ret = Convert.ToInt32(data);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(String.Format("FileHelper.GetIntValue fieldName=[{0}], data=[{1}], Exception={2}",
                        fieldName, data.ToString(), e.Message),
                        LogLevel.Error);
                    ret = Int32.MinValue;
                }
            }
            else
                ret = Int32.MinValue;
            return ret;
        }

        //获取long类型的值,
        public static long GetLongValue(DataRow dataRow, string fieldName)
        {
            // Like GetIntValue, but returns Int64.MinValue for null or bad data;
            // ConvertTimestampToLocalTime(long) maps that sentinel to DateTime.MinValue.
            long ret = 0;
            object data = dataRow[fieldName];
            if (!(data is DBNull))
            {
                try
                {
                    ret = Convert.ToInt64(data);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(String.Format("FileHelper.GetLongValue fieldName=[{0}], data=[{1}], Exception={2}",
                        fieldName, data.ToString(),
                        e.Message),
                        LogLevel.Error);
                    ret = Int64.MinValue;
                }
            }
            else
                ret = Int64.MinValue;
            return ret;
        }

        //获取bool类型的值,
        public static bool GetBoolValue(DataRow dataRow, string fieldName)
        {
            // DBNull and values Convert.ToBoolean cannot parse (for example the string "yes") both
            // give false, so a missing value cannot be told apart from a stored false.
            var ret = false;
            object data = dataRow[fieldName];
            if (!(data is DBNull))
            {
                try
                {
                    ret = Convert.ToBoolean(data);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(String.Format("FileHelper.GetBoolValue fieldName=[{0}], data=[{1}], Exception={2}",
                        fieldName, data.ToString(),
                        e.Message),
                        LogLevel.Error);
                    ret = false;
                }
            }
            return ret;
        }

        //获取string类型的值,
        public static string GetStringValue(DataRow dataRow, string fieldName)
        {
            // DBNull gives String.Empty rather than null, so the result can always be used without
            // a null check.
            var ret = String.Empty;
            object data = dataRow[fieldName];
            if (!(data is DBNull))
            {
                try
                {
                    ret = Convert.ToString(data);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(String.Format("FileHelper.GetStringValue fieldName=[{0}], data=[{1}], Exception={2}",
                        fieldName, data.ToString(),
                        e.Message),
                        LogLevel.Error);
                    ret = String.Empty;
                }
            }

            return ret;
        }
        #endregion
    }
}
