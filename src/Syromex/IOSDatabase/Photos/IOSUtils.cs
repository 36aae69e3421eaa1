/*
 * Static helpers for iOS database work: reading DataRow cells, converting stored timestamps to and
 * from DateTime, and producing random names and ids, GUID increments, joined paths and progress
 * percentages. Timestamps use several epochs: milliseconds from 1970 UTC, and seconds from 1904,
 * 1970 or 2001. Every From converter maps 0 and long.MinValue to DateTime.MinValue, and every To
 * converter maps DateTime.MinValue back to 0. SafeGetLong returns long.MinValue for a NULL or
 * unconvertible cell, so a missing timestamp column passes through a converter as
 * DateTime.MinValue. Most conversion failures are logged through Loger and replaced by sentinel
 * values instead of being thrown.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.InteropServices;
using System.Data;
using System.Globalization;

namespace Syromex.IOSDatabase.Photos
{
    public static class IOSUtils
    {
        /// <summary>
        /// This key and the next one must both open under HKEY_LOCAL_MACHINE for IsSetupiTunes to
        /// return true.
        /// </summary>
        private const string KeyiTunesDLLPath = "SOFTWARE\\Apple Computer, Inc.\\iPod\\RegisteredApps\\4";
        private const string KeyAppleMobileDeviceSupportPath = "SOFTWARE\\Apple Inc.\\Apple Mobile Device Support\\Shared";
        /// <summary>
        /// Index passed to GetSystemMetrics in GetFullName; a nonzero answer puts the last name
        /// before the first.
        /// </summary>
        private const int SM_DBCSENABLED = 42;
        private const string imobiledevicedll = "@executable_path/../MonoBundle/iMobileDevice.dylib";

        [DllImport(@"@executable_path/../MonoBundle/iMobileDevice.dylib", EntryPoint = "GetSystemMetrics", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern Int32 GetSystemMetrics(Int32 nIndex);
        /// <summary>
        /// Alphabet from which GetRandomFileName draws its characters.
        /// </summary>
        private static char[] _fileChars = new char[]{ 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J',
                  'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S',  'T','U', 'V', 'W', 'X', 'Y', 'Z'};
        /// <summary>
        /// Unix epoch as a UTC DateTime, the base for the millisecond converters AutoUTCToDateTime
        /// and AutoDateTimeToUTC.
        /// </summary>
        static readonly DateTime dt_1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);

        /// <summary>
        /// Values above one billion are read as seconds after the 1970 epoch and all others as
        /// seconds after the 2001 epoch. For example, 5 is five seconds past 2001, while
        /// 1,000,000,005 goes to the 1970 path. The 1970 branch returns a UTC-kind value; the 2001
        /// branch returns local time.
        /// </summary>
        public static DateTime SmartToDateTime(long seconds)
        {
            if (seconds > 1000000000)
                return DateTimeFrom1970(seconds);
            else
                return DateTimeFrom2001(seconds);
        }

        /// <summary>
        /// True for any non-empty string containing '@'; null and empty give false.
        /// </summary>
        public static bool IsEmail(string number)
        {
            if (!string.IsNullOrEmpty(number))
            {
                if (number.Contains("@"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the value as milliseconds after the 1970 UTC epoch and returns local time, so
        /// 1,000 is one second past the epoch. Zero and long.MinValue, the SafeGetLong sentinel,
        /// give DateTime.MinValue, as does a value outside DateTime's range.
        /// </summary>
        public static DateTime AutoUTCToDateTime(long seconds)
        {
            if (seconds == 0 || seconds == long.MinValue)
                return DateTime.MinValue;
            else
            {
                try
                {
                    DateTime time = dt_1970;
                    return time.AddMilliseconds(seconds).ToLocalTime();
                }
                catch (ArgumentOutOfRangeException)
                { }

                return DateTime.MinValue; ;
            }
        }

        /// <summary>
        /// Inverse of AutoUTCToDateTime. ToUniversalTime treats an Unspecified-kind value as local,
        /// and the cast truncates fractional milliseconds toward zero.
        /// </summary>
        public static long AutoDateTimeToUTC(DateTime time)
        {
            if (time == DateTime.MinValue)
                return 0;
            else
            {
                TimeZone tz = TimeZone.CurrentTimeZone;
                DateTime dt = dt_1970;
                return (long)(time.ToUniversalTime().Subtract(dt).TotalMilliseconds);
            }
        }

        /// <summary>
        /// Same as DateTimeFrom1904 but counts from eight o'clock on the epoch day, so each result
        /// is eight hours later.
        /// </summary>
        public static DateTime DateTimeFrom1904_8(long seconds)
        {
            if (seconds == 0 || seconds == long.MinValue)
                return DateTime.MinValue;

            if (seconds * 10000 > Int64.MaxValue || seconds * 10000 < Int64.MinValue)
                return DateTime.MinValue;

            DateTime dt = new DateTime(1904, 1, 1, 8, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Local); 
            try
            {
                return dt.AddSeconds(seconds);
            }
            catch (Exception e)
            {
                Loger.WriteLine(string.Format("DateTimeFrom1904 StackTrace:[{0}] seconds[{1}]", e.StackTrace, seconds), LogerLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Counts seconds from midnight at the start of 1904 and returns a Local-kind value with no
        /// zone conversion. If AddSeconds throws on an out-of-range value, the error is logged and
        /// DateTime.MinValue is returned.
        /// </summary>
        public static DateTime DateTimeFrom1904(long seconds)
        {
            if (seconds == 0 || seconds == long.MinValue)
                return DateTime.MinValue;

            if (seconds * 10000 > Int64.MaxValue || seconds * 10000 < Int64.MinValue)
                return DateTime.MinValue;

            DateTime dt = new DateTime(1904, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Local); 
            try
            {
                return dt.AddSeconds(seconds);
            }
            catch (Exception e)
            {
                Loger.WriteLine(string.Format("DateTimeFrom1904 StackTrace:[{0}] seconds[{1}]", e.StackTrace, seconds), LogerLevel.Error);
                return DateTime.MinValue;
            }
        }


        /// <summary>
        /// Returns whole seconds from the 1904 base, truncated toward zero. Subtract ignores Kind,
        /// so the input's clock reading is used as it stands.
        /// </summary>
        public static long DateTimeTo1904(DateTime time)
        {
            if (time == DateTime.MinValue)
                return 0;

            DateTime dt = new DateTime(1904, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Local); 
            try
            {
                TimeSpan ts = time.Subtract(dt);
                return (long)ts.TotalSeconds;
            }
            catch (Exception e)
            {
                Loger.WriteLine(string.Format("DateTimeTo1904 StackTrace:[{0}] seconds[{1}]", e.StackTrace, time), LogerLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Returns a UTC-kind DateTime without converting to local, unlike DateTimeFrom2001 and
        /// AutoUTCToDateTime.
        /// </summary>
        public static DateTime DateTimeFrom1970(long seconds)
        {
            if (seconds == 0 || seconds == long.MinValue)
                return DateTime.MinValue;

            if (1000L * seconds * 10000L > Int64.MaxValue || 1000L * seconds * 10000L < Int64.MinValue)
                return DateTime.MinValue;

            DateTime dt = new DateTime(1970, 1, 1, 0, 0,  0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc); 
            try
            {
                return dt.AddSeconds(seconds);
            }
            catch (Exception e)
            {
                Loger.WriteLine(string.Format("DateTimeFrom1970 StackTrace:[{0}] seconds[{1}]", e.StackTrace, seconds), LogerLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns whole seconds since the 1970 epoch. Subtract ignores Kind, so the input's clock
        /// reading is used as it stands.
        /// </summary>
        public static long DateTimeTo1970(DateTime time)
        {
            if (time == DateTime.MinValue)
                return 0;

            DateTime dt = new DateTime(1970, 1, 1, 0, 0,  0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc); 
            try
            {
                TimeSpan ts = time.Subtract(dt);
                return (long)ts.TotalSeconds;
            }
            catch (Exception e)
            {
                Loger.WriteLine(string.Format("DateTimeTo1970 StackTrace:[{0}] time[{1}]", e.StackTrace, time), LogerLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Seconds after the 2001 UTC epoch, returned as local time; zero, long.MinValue and
        /// out-of-range sums give DateTime.MinValue.
        /// </summary>
        public static DateTime DateTimeFrom2001(long seconds)
        {
            if (seconds == 0 || seconds == long.MinValue)
                return DateTime.MinValue;

            if (1000L * seconds * 10000L > Int64.MaxValue || 1000L * seconds * 10000L < Int64.MinValue)
                return DateTime.MinValue;

            try
            {
                DateTime dt = new DateTime(2001, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
                // Values above one billion lose one billion first, so 1,000,000,010 lands ten
                // seconds past the epoch, the same as 10.
                if (seconds > 1000000000)
                    seconds -= 1000000000;
                return dt.AddSeconds(seconds).ToLocalTime();
            }
            catch (Exception e)
            {
                Loger.WriteLine(string.Format("DateTimeFrom2001 StackTrace:[{0}] seconds[{1}]", e.StackTrace, seconds), LogerLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Whole seconds from the 2001 epoch with no prior conversion to UTC; DateTime.MinValue
        /// gives 0.
        /// </summary>
        public static long DateTimeTo2001(DateTime time)
        {
            try
            {
                if (time == DateTime.MinValue)
                    return 0;

                DateTime dt = new DateTime(2001, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
                TimeSpan ts = time.Subtract(dt);
                return (long)ts.TotalSeconds;
            }
            catch (Exception e)
            {
                Loger.WriteLine(string.Format("DateTimeTo2001 StackTrace:[{0}] seconds[{1}]", e.StackTrace, time), LogerLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// With a middle name the order is first, middle, last. Without one, the last name comes
        /// first when GetSystemMetrics reports double-byte support, otherwise first then last. Trim
        /// drops the outer space left by an empty or null part: middle "B", first "Ann" and last
        /// "Lee" give "Ann B Lee", while a null first name and no middle name give "Lee".
        /// </summary>
        public static string GetFullName(string middle, string first, string last)
        {
            if (!string.IsNullOrEmpty(middle))
                return string.Format("{0} {1} {2}", first, middle, last).Trim();
            else if (GetSystemMetrics(SM_DBCSENABLED) != 0)
                return string.Format("{0} {1}", last, first).Trim();
            else
                return string.Format("{0} {1}", first, last).Trim();
        }

        /// <summary>
        /// Builds four characters from _fileChars with a new Random per call. Inserting at an index
        /// equal to the current length appends, so the characters keep their draw order.
        /// </summary>
        public static string GetRandomFileName()
        {
            StringBuilder builder = new StringBuilder(4);
            Random random = new Random();
            for (int index = 0; index < 4; index++)
            {
                int num = random.Next(0, 25);
                builder.Insert(index, _fileChars[num]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Seeds a Random from a new GUID's hash, then eight times adds a value from 0 to 255 and
        /// shifts the total left eight bits.
        /// </summary>
        public static long GenerateRandomLongId()
        {
            Guid id = Guid.NewGuid();
            Random ran = new Random(id.GetHashCode());
            long longId = 0;

            for (int i = 0; i < 8; ++i)
            {
                longId += ran.Next(Int32.MaxValue) % 0x100;
                longId <<= 8;
            }

            return longId;
        }

        /// <summary>
        /// Same scheme as GenerateRandomLongId with four rounds on an int, where shifting can move
        /// bits into the sign bit.
        /// </summary>
        public static int GenerateRandomIntId()
        {
            Guid id = Guid.NewGuid();
            Random ran = new Random(id.GetHashCode());
            int intId = 0;

            for (int i = 0; i < 4; ++i)
            {
                intId += ran.Next(Int32.MaxValue) % 0x100;
                intId <<= 8;
            }

            return intId;
        }

        /// <summary>
        /// Next(0, 99) yields 0 to 98, padded to three digits after 'F': 7 gives "F007" and 42
        /// gives "F042".
        /// </summary>
        public static string GetRandomFolderName()
        {
            string str;
            int rand = new Random().Next(0, 99);
            if (rand >= 10)
                str = "F0" + rand;
            else
                str = "F00" + rand;

            return str;
        }

        /// <summary>
        /// rand must not be zero, or the modulo throws DivideByZeroException. A draw from 0 to 98
        /// is reduced modulo rand and padded as in GetRandomFolderName: with rand 5 and a draw of
        /// 42 the result is 2, so "F002".
        /// </summary>
        public static string GetRandomMusicName(int rand)
        {
            string str;
            int rand2 = new Random().Next(0, 99);
            rand2 %= rand;
            if (rand2 < 10)
                str = "F00" + rand2;
            else
                str = "F0" + rand2;

            return str;
        }

        /// <summary>
        /// Null gives an empty string. Each character listed by Path.GetInvalidFileNameChars is
        /// replaced one for one, so the length is kept: "a/b" with '_' gives "a_b".
        /// </summary>
        public static string ReplaceFileNameInvliadChars(string fileName, char replaceChar)
        {
            if (fileName == null)
                return string.Empty;

            StringBuilder builder = new StringBuilder(fileName.Length);
            char[] invalidChars = Path.GetInvalidFileNameChars();
            for (int i = 0; i < fileName.Length; i++)
            {
                char ch = fileName[i];
                if (IsEqualesOneOfChars(ch, invalidChars))
                    builder.Append(replaceChar);
                else
                    builder.Append(ch);
            }
            return builder.ToString();
        }

        private static bool IsEqualesOneOfChars(char character, char[] scope)
        {
            foreach (char chr in scope)
            {
                if (character == chr)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the string itself, not a file's contents, as 40 lowercase hex
        /// characters: the name a backup gives the file of that domain path.
        /// </summary>
        public static string GetFileSHA1(string value)
        {
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                byte[] hash = sha1.ComputeHash(bytes);
                StringBuilder sb = new StringBuilder(hash.Length);
                foreach (byte b in hash)
                {
                    // x2 pads each byte to two lowercase digits, so 0x0A becomes "0a".
                    sb.AppendFormat("{0:x2}", b);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns true only when both registry keys open; a missing key or any exception from the
        /// registry access gives false.
        /// </summary>
        public static bool IsSetupiTunes()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyiTunesDLLPath);
                RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey(KeyAppleMobileDeviceSupportPath);

                if (key == null || deviceKey == null)
                    return false;
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Returns the cell only when it is a byte array; DBNull or any other type gives null. A
        /// missing column is not caught here, because the DataRow indexer throws for it.
        /// </summary>
        public static byte[] ReadByteArray(DataRow row, string key)
        {
            byte[] retByteArray = null;
            object obj = row[key];

            if (obj is byte[])
                retByteArray = (byte[])obj;

            return retByteArray;
        }

        /// <summary>
        /// Compares two GUID buffers as two unsigned 64-bit halves, each read with its bytes
        /// reversed, which on a little-endian machine is big-endian byte order. The first half
        /// decides unless the halves are equal, then the second half decides. The result is true
        /// only when a is strictly greater, so equal buffers give false. Both arrays need at least
        /// 16 bytes.
        /// </summary>
        public static bool CompareGuid(byte[] a, byte[] b)
        {
            byte[] c = new byte[8];
            ulong left = 0;
            ulong right = 0;
            Array.Copy(a, 0, c, 0, 8);
            Array.Reverse(c);
            left = BitConverter.ToUInt64(c, 0);

            Array.Copy(b, 0, c, 0, 8);
            Array.Reverse(c);
            right = BitConverter.ToUInt64(c, 0);

            if (left == right)
            {
                Array.Copy(a, 8, c, 0, 8);
                Array.Reverse(c);
                left = BitConverter.ToUInt64(c, 0);

                Array.Copy(b, 8, c, 0, 8);
                Array.Reverse(c);
                right = BitConverter.ToUInt64(c, 0);
                return (left > right);
            }
            else
                return (left > right);
        }

        /// <summary>
        /// Treats bytes 8 to 15, read reversed as in CompareGuid, as a counter and adds one. The
        /// result is written into guidBuffer itself, so the caller's array changes: low bytes 00 00
        /// 00 00 00 00 00 FF become 00 00 00 00 00 00 01 00.
        /// </summary>
        public static Guid IncreaseGuid(byte[] guidBuffer)
        {
            byte[] c = new byte[8];
            ulong left = 0;
            ulong right = 0;

            Array.Copy(guidBuffer, 8, c, 0, 8);
            Array.Reverse(c);
            right = BitConverter.ToUInt64(c, 0);
            try
            {

                // checked turns the wrap-around at all FF bytes into an OverflowException, which
                // the empty catch turns into a carry into the first half.
                right = checked(right + 1);

                c = BitConverter.GetBytes(right);
                Array.Reverse(c);
                Array.Copy(c, 0, guidBuffer, 8, 8);
                return new Guid(guidBuffer);
            }
            catch
            {
                
            }

            // Carry path: bytes 0 to 7 are read the same way and incremented.
            Array.Copy(guidBuffer, 0, c, 0, 8);
            Array.Reverse(c);
            left = BitConverter.ToUInt64(c, 0);

            try
            {

                left = checked(left + 1);

                // Clearing the whole buffer resets bytes 8 to 15 to zero after the carry.
                Array.Clear(guidBuffer, 0, guidBuffer.Length);

                c = BitConverter.GetBytes(left);
                Array.Reverse(c);
                // Adjacent bytes are swapped in pairs before the first half is written back.
                for (int i = 0; i < 4; i++)
                {
                    byte temp = c[i * 2];
                    c[i * 2] = c[i * 2 + 1];
                    c[i * 2 + 1] = temp;
                }
                Array.Copy(c, 0, guidBuffer, 0, 8);
                return new Guid(guidBuffer);
            }
            catch
            {
                // Both halves are at their maximum, so no larger value exists and the method
                // throws.
                throw new Exception("increase guid error left = 255 and right = 255");
            }
        }

        /// <summary>
        /// ToByteArray gives a new array, so IncreaseGuid's in-place write leaves the passed Guid
        /// untouched.
        /// </summary>
        public static Guid IncreaseGUID(Guid guid)
        {
            byte[] b = guid.ToByteArray();
            return IncreaseGuid(b);
        }

        /// <summary>
        /// nBits is reduced modulo 32. When it is 0, C# masks the right shift by 32 down to 0, so
        /// the OR returns value unchanged. Example: the int with only its top and bottom bits set,
        /// rotated by 1, gives 3.
        /// </summary>
        public static int RotateLeft(int value, int nBits)
        {
            nBits %= 32;
            return (int)(((uint)value << nBits) | ((uint)value >> (32 - nBits)));
        }

        /// <summary>
        /// A draw from 0 to 98 taken modulo 3, so the result is "F000", "F001" or "F002".
        /// </summary>
        public static string GetRandomShufllName()
        {
            string str;
            int rand = new Random().Next(0, 99);
            rand %= 3;
            str = "F00" + rand;

            return str;
        }

        /// <summary>
        /// Whole mebibytes read set a stage, floor(sqrt(MB / raiseSeed)). Stage s starts at 1 -
        /// 1/2^(s+1) and adds (MB - 30(2^(s+1) - 1)) / (30·2^(s+1)) / 2^(s+2). Zero bytes give 0,
        /// and any amount under 1 MiB gives 37 (0.5 - 0.125). With raiseSeed 30, 60 MiB is stage 1,
        /// giving 0.75 - 0.03125 = 0.71875, returned as 71.
        /// </summary>
        public static int RoundProgressPercentage(long hasTotalReadLength, int raiseSeed)
        {
            double result;
            if (hasTotalReadLength == 0) 
                return 0;

            long hasMBCount = hasTotalReadLength / (1024 * 1024);
            int stageIndex = (int)(Math.Sqrt((double)hasMBCount / raiseSeed));
            result = 1 - (1 / Math.Pow(2, stageIndex + 1)) + ((hasMBCount - 30 * (Math.Pow(2, stageIndex + 1) - 1)) / (30 * Math.Pow(2, stageIndex + 1))) / Math.Pow(2, stageIndex + 2);
            return (int)(result * 100);
        }

        /// <summary>
        /// Adds '/' only when neither side supplies it at the join, so "Media" and "DCIM" give
        /// "Media/DCIM". An empty or null path returns path2 as given, and an empty or null path2
        /// returns path.
        /// </summary>
        public static string PathCombile(string path, string path2)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (!string.IsNullOrEmpty(path2))
                {
                    if (path[path.Length - 1] != '/' && path2[0] != '/')
                        return path + "/" + path2;
                    else
                        return path + path2;
                }
                else
                    return path;
            }
            else
                return path2;
        }

        #region Database Row
        /// <summary>
        /// Same behaviour as ReadByteArray.
        /// </summary>
        public static byte[] SafeGetBuffer(DataRow row, string name)
        {
            byte[] value = null;
            object obj = row[name];

            if (obj is byte[])
                value = (byte[])obj;

            return value;
        }

        /// <summary>
        /// A NULL cell gives int.MinValue. A value that Convert.ToInt32 rejects is logged and also
        /// gives int.MinValue, so callers can tell a missing value from a stored 0.
        /// </summary>
        public static int SafeGetInt(DataRow row, string name)
        {
            int result = 0;
            object obj = row[name];

            if (!(obj is DBNull))
            {
                try
                {
                    result = Convert.ToInt32(obj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetInt name:[{0}] value:[{1}], Exception:[{2}]", name, obj.ToString(), e.Message), LogerLevel.Error);
                    result = int.MinValue;
                }
            }
            else
                result = int.MinValue;

            return result;
        }

        /// <summary>
        /// Same rules with long.MinValue as the sentinel, which the timestamp converters above turn
        /// into DateTime.MinValue.
        /// </summary>
        public static long SafeGetLong(DataRow row, string name)
        {
            long result = 0;
            object obj = row[name];
            if (!(obj is DBNull))
            {
                try
                {
                    result = Convert.ToInt64(obj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetLong name:[{0}] value:[{1}] Exception:[{2}]", name, obj.ToString(), e.Message), LogerLevel.Error);
                    result = long.MinValue;
                }
            }
            else
                result = long.MinValue;

            return result;
        }

        /// <summary>
        /// NULL and unconvertible cells both give false, so a missing flag reads as false; only the
        /// conversion failure is logged.
        /// </summary>
        public static bool SafeGetBoolean(DataRow row, string name)
        {
            bool result = false;
            object obj = row[name];

            if (!(obj is DBNull))
            {
                try
                {
                    result = Convert.ToBoolean(obj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetBoolean name:[{0}] value:[{1}] Exception:[{2}]", name, obj.ToString(), e.Message), LogerLevel.Error);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// NULL gives an empty string; any other value goes through Convert.ToString, with a
        /// failure logged and replaced by an empty string.
        /// </summary>
        public static string SafeGetStr(DataRow row, string name)
        {
            string result = string.Empty;
            object obj = row[name];

            if (!(obj is DBNull))
            {
                try
                {
                    result = Convert.ToString(obj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetStr name:[{0}] value:[{1}] Exception:[{2}]", name, obj.ToString(), e.Message), LogerLevel.Error);
                    result = string.Empty;
                }
            }

            return result;
        }
        #endregion
    }
}
