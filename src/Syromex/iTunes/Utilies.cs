/*
 * Provides byte, string and time conversions: packing four characters into a 32-bit tag and
 * unpacking tags back to text, and reading and writing 4-byte signatures. Signatures go either
 * through a byte buffer with a chosen Endian or through a BinaryReader or BinaryWriter. The file
 * also covers hex dumping and parsing, and converting between DateTime and whole seconds from
 * three different base times. Each time pair treats 0 and DateTime.MinValue as the empty value of
 * the other side, so an unset date reads and writes as 0.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;

namespace Syromex.iTunes
{
    /// <summary>
    /// Words'(32 bits) endian.
    /// </summary>
    public enum Endian
    { 
        /// <summary>
        /// low address is low byte.
        /// </summary>
        Little,

        /// <summary>
        /// low address is high byte.
        /// </summary>
        Big,
    }

    public static partial class Util
    {

        /// <summary>
        /// MinValue is the empty date and yields an empty string. Any other value goes through
        /// ToUniversalTime, which treats a Local or Unspecified kind as local time. It is then
        /// printed with a literal Z in the invariant culture, so the output does not vary by
        /// locale.
        /// </summary>
        public static string GetUTCDateTimeStr(DateTime datetime)
        {
            if (datetime.Equals(DateTime.MinValue)) return string.Empty;

            DateTime utcCreationTime = datetime.ToUniversalTime();
            return utcCreationTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Seeds Random from the hash of a new Guid. Each of the 8 rounds adds a value in 0..255 to
        /// the accumulator and then shifts it left by 8 bits.
        /// </summary>
        public static ulong GenerateRandomLongId()
        {
            Guid guid = Guid.NewGuid();
            Random random = new Random(guid.GetHashCode());

            ulong longId = 0;
            for (int i = 0; i < 8; i++)
            {
                longId += (ulong)(random.Next(int.MaxValue) % 0x100);
                longId = longId << 8;
            }

            return longId;
        }

        /// <summary>
        /// Packs ch0 into the lowest byte and ch3 into the highest, so 'a','b','c','d' give
        /// 0x64636261. Each char is converted by its full code value, so only chars up to 0xFF stay
        /// within their own byte.
        /// </summary>
        public static UInt32 MakeFourCC(char ch0, char ch1, char ch2, char ch3)
        {
            UInt32 fourCC = (Convert.ToUInt32(ch0))
                | (Convert.ToUInt32(ch1) << 8)
                | (Convert.ToUInt32(ch2) << 16)
                | (Convert.ToUInt32(ch3) << 24);

            return fourCC;
        }

        /// <summary>
        /// Null, empty, and any length other than 3 or 4 give 0. A 3-character string is padded
        /// with a space as its fourth character, so "abc" packs like "abc ".
        /// </summary>
        public static UInt32 MakeFourCC(string fourCCStr)
        {
            if (string.IsNullOrEmpty(fourCCStr))
            {
                return 0;
            }

            if (fourCCStr.Length==4)
            {
                return MakeFourCC(fourCCStr[0], fourCCStr[1], fourCCStr[2], fourCCStr[3]);
            }
            else if (fourCCStr.Length==3)
            {
                return MakeFourCC(fourCCStr[0], fourCCStr[1], fourCCStr[2], ' ');
            }

            return 0;
        }

        /// <summary>
        /// Returns false when either array is null, even when both are. Otherwise the lengths must
        /// match and then every byte, compared in order.
        /// </summary>
        public static bool BytesCompare(byte[] b1, byte[] b2)
        {
            if (b1 == null || b2 == null)
                return false;

            if (b1.Length != b2.Length)
                return false;
            for (int i = 0; i < b1.Length; i++)
            {
                if (b1[i] != b2[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The digits before the first '.' (or the whole string when there is none) are read as the
        /// major number. For majorVersion 10, "12.5.1" parses 12 and returns true, while "9" parses
        /// 9 and returns false. Text that is not an integer, including "" or a string starting with
        /// '.', reaches the FormatException catch and returns false.
        /// </summary>
        public static bool IsAtLeast(string fullVersion, int majorVersion)
        {
            int index = fullVersion.IndexOf('.');
            if (index < 0)
            {
                index = fullVersion.Length;
            }

            try
            {
                int realMajorVersion = int.Parse(fullVersion.Substring(0, index));
                return realMajorVersion >= majorVersion;
            }
            catch (FormatException)
            {
                return false;
            }
        }


        /// <summary>
        /// Transform tag(32 bits) to String
        /// </summary>
        public static string IntToString(int tag)
        {
            // Takes the most significant byte first, the reverse of MakeFourCC's order:
            // 0x64636261, which MakeFourCC builds from "abcd", comes out as "dcba". The 0xFF mask
            // keeps the sign of a negative tag out of the characters.
            char[] tagChars = new char[4];
            for (int i = 0; i < 4; i++)
            {
                tagChars[i] = (char)((tag >> (3 - i) * 8) & 0xff);
            }

            return new string(tagChars);
        }

        /// <summary>
        /// Reads a 32-bit integer at offset in the given byte order, turns it into bytes with
        /// Util.ToBytes and decodes them as ASCII. The character order is therefore set by how
        /// ToBytes lays out the int.
        /// </summary>
        public static string ReadSignature(byte[] buffer, int offset, Endian endian)
        {
            int signatureAsInt = EndianAwareBinaryReader.ReadInt32(buffer, offset, endian);
            string s = Encoding.ASCII.GetString(Util.ToBytes(signatureAsInt));

            return s;
        }

        /// <summary>
        /// Reverses the steps of the buffer-based ReadSignature. The string is ASCII-encoded, with
        /// non-ASCII characters becoming '?', then folded into an int by ToInt32 from index 0 and
        /// stored at offset in the given byte order.
        /// </summary>
        public static void WriteSignature(byte[] buffer, int offset, string signature, Endian endian)
        {
            byte[] signatureBytes = Encoding.ASCII.GetBytes(signature);
            int signatureAsInt = ToInt32(signatureBytes, 0);

            EndianAwareBinaryWriter.WriteInt(buffer, offset, signatureAsInt, endian);
        }

        /// <summary>
        /// BinaryReader.ReadInt32 always reads little-endian and advances the stream by 4 bytes, so
        /// this overload has no Endian choice.
        /// </summary>
        public static string ReadSignature(BinaryReader reader)
        {
            int signatureAsInt = reader.ReadInt32();

            string s = Encoding.ASCII.GetString(Util.ToBytes(signatureAsInt));

            return s;
        }

        /// <summary>
        /// Writes exactly 4 bytes, little-endian, matching the stream overload of ReadSignature.
        /// </summary>
        public static void WriteSignature(BinaryWriter writer, string signature)
        {
            byte[] signatureBytes = Encoding.ASCII.GetBytes(signature);
            int signatureAsInt = ToInt32(signatureBytes, 0);

            writer.Write(signatureAsInt);
        }

        /// <summary>
        /// Same byte order as the int overload; with an unsigned tag the right shift fills with
        /// zeros.
        /// </summary>
        public static string IntToString(uint tag)
        {
            char[] tagChars = new char[4];
            for (int i = 0; i < 4; i++)
            {
                tagChars[i] = (char)((tag >> (3 - i) * 8) & 0xff);
            }

            return new string(tagChars);
        }

        /// <summary>
        /// Converts a subset of an array of 8-bit unsigned integers to its equivalent String representation ...
        /// </summary>
        public static string BytesToHexString(byte[] value, int startIndex, int length)
        {
            if (value == null)
            {
                throw new ArgumentNullException("byteArray");
            }

            int arrayLength = value.Length;
            // An empty array is accepted with startIndex 0, so a zero-length request on it returns
            // an empty string. Otherwise startIndex must lie inside the array.
            if ((startIndex < 0) || ((startIndex >= arrayLength) && (startIndex > 0)))
            {
                throw new ArgumentOutOfRangeException("startIndex", "ArgumentOutOfRange_StartIndex");
            }

            int internalLength = length;
            if (internalLength < 0)
            {
                throw new ArgumentOutOfRangeException("length", "ArgumentOutOfRange_GenericPositive");
            }

            // Rejects ranges that run past the end. Writing it as startIndex > arrayLength -
            // length means startIndex + length is never formed. Example: a 6-byte array with
            // startIndex 4 and length 3 fails because 4 > 3.
            if (startIndex > arrayLength - internalLength)
            {
                throw new ArgumentException("Arg_ArrayPlusOffTooSmall");
            }

            if (internalLength == 0)
            {
                return string.Empty;
            }

            if (internalLength > 715827882)
            {
                throw new ArgumentOutOfRangeException("length", "ArgumentOutOfRange_LengthTooLarge");
            }

            int resultLength = internalLength * 2;
            char[] chArray = new char[resultLength];
            int index = 0;
            int sourceIndex = startIndex;
            // Writes two uppercase digits per byte, high nibble first, with no separators. Byte
            // 0x3F gives '3' from 0x3F / 16 = 3 and 'F' from 0x3F % 16 = 15.
            for (index = 0; index < resultLength; index += 2)
            {
                byte currentByte = value[sourceIndex++];
                chArray[index] = GetHexValue(currentByte / 0x10);
                chArray[index + 1] = GetHexValue(currentByte % 0x10);
            }

            return new string(chArray, 0, chArray.Length);
        }

        /// <summary>
        /// Maps 0..9 to '0'..'9' (0x30 is '0') and 10..15 to 'A'..'F' (0x41 is 'A'). Its only
        /// caller passes a nibble, so i stays within 0..15.
        /// </summary>
        private static char GetHexValue(int i)
        {
            if (i < 10)
            {
                return (char)(i + 0x30);
            }

            return (char)((i - 10) + 0x41);
        }

        /// <summary>
        /// Spaces are stripped first, so "0A FF" becomes "0AFF" and yields { 0x0A, 0xFF }. An
        /// odd-length string gets a trailing space appended so the final pair has two characters.
        /// Each pair is parsed by Convert.ToByte in base 16, which throws FormatException on
        /// characters that are not hex digits.
        /// </summary>
        public static byte[] StringToHexBytes(string hexString)
        {
            hexString = hexString.Replace(" ", string.Empty);
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        /// <summary>
        /// Always two uppercase digits, so 5 gives "05" and 255 gives "FF".
        /// </summary>
        public static string ByteToHexStr(byte value)
        {
            return value.ToString("X2");
        }

        /// <summary>
        /// Chooses the base by size: a count above 1,000,000,000 goes to DateTimeFrom1970, and
        /// anything else, including exactly 1,000,000,000 and 0, goes to DateTimeFrom2001. Because
        /// of this, the subtraction inside DateTimeFrom2001 is never reached from here.
        /// </summary>
        public static DateTime SmartToDateTime(long seconds)
        {
            if (seconds > 1000000000)
                return DateTimeFrom1970(seconds);
            return DateTimeFrom2001(seconds);
        }

        /// <summary>
        /// Zero is the stored form of no date. Negative counts give times before the base. The base
        /// carries dateKind, and AddSeconds keeps that kind on the result. A result outside the
        /// DateTime range makes AddSeconds throw, and the catch turns that into MinValue.
        /// </summary>
        public static DateTime DateTimeFrom1904(long seconds, DateTimeKind dateKind)
        {
            if (seconds == 0)
                return DateTime.MinValue;

            // The limit is compared by dividing, so the tick product is never computed and cannot
            // wrap.
            if (seconds > long.MaxValue / 10000000L ||
                seconds < long.MinValue / 10000000L)
            {
                System.Diagnostics.Debug.WriteLine("SmartInfo data overflow.");
                return DateTime.MinValue;
            }

            DateTime dt = new DateTime(1904, 1, 1,
                0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, dateKind);
            try
            {
                return dt.AddSeconds((double)seconds);
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// MinValue maps back to 0, mirroring DateTimeFrom1904. DateTime subtraction ignores Kind,
        /// so the value must already be in the intended zone, which LibraryHelper arranges with
        /// ToLocalTime or ToUniversalTime. The cast truncates toward zero, so 90.7 seconds after
        /// the base is stored as 90.
        /// </summary>
        public static long DateTimeTo1904(DateTime time)
        {
            if (time == DateTime.MinValue)
                return 0;

            DateTime dt = new DateTime(1904, 1, 1,
                0, 0, 0, CultureInfo.InvariantCulture.Calendar);

            try
            {
                TimeSpan timeDiff = time.Subtract(dt);
                return (long)timeDiff.TotalSeconds;
            }
            catch (Exception)
            {
                return (long)time.Subtract(dt).TotalSeconds;
            }
        }

        /// <summary>
        /// Same zero and range guards as DateTimeFrom1904, but the base has
        /// DateTimeKind.Unspecified. The catch rethrows, so an out-of-range
        /// ArgumentOutOfRangeException from AddSeconds reaches the caller.
        /// </summary>
        public static DateTime DateTimeFrom1970(long seconds)
        {
            if (seconds == 0)
                return DateTime.MinValue;

            if (seconds > long.MaxValue / 10000000L ||
                seconds < long.MinValue / 10000000L)
            {
                System.Diagnostics.Debug.WriteLine("SmartInfo data overflow.");
                return DateTime.MinValue;
            }

            DateTime dt = new DateTime(1970, 1, 1,
                0, 0, 0, CultureInfo.InvariantCulture.Calendar);
            try
            {
                return dt.AddSeconds((double)seconds);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Counts whole seconds from the base of DateTimeFrom1970, truncating any fraction, and
        /// gives negative counts for earlier times.
        /// </summary>
        public static long DateTimeTo1970(DateTime time)
        {
            if (time == DateTime.MinValue)
                return 0;

            DateTime dt = new DateTime(1970, 1, 1,
                0, 0, 0, CultureInfo.InvariantCulture.Calendar);
            try
            {
                TimeSpan timeDiff = time.Subtract(dt);
                return (long)timeDiff.TotalSeconds;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The base is at 08:00 rather than midnight; zero maps to MinValue, and range errors from
        /// AddSeconds propagate.
        /// </summary>
        public static DateTime DateTimeFrom2001(long seconds)
        {
            try
            {
                if (seconds == 0)
                    return DateTime.MinValue;

                if (seconds > long.MaxValue / 10000000L ||
                    seconds < long.MinValue / 10000000L)
                {
                    System.Diagnostics.Debug.WriteLine("SmartInfo data overflow.");
                    return DateTime.MinValue;
                }

                DateTime dt = new DateTime(2001, 1, 1,
                    8, 0, 0, CultureInfo.InvariantCulture.Calendar);
                // A count above 1,000,000,000 has that amount removed before it is added, so
                // 1,000,000,100 lands 100 seconds after the base.
                if (seconds > 1000000000)
                {
                    seconds = seconds - 1000000000;
                }
                return dt.AddSeconds((double)seconds);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns plain whole seconds since the 08:00 base, with fractions truncated and no offset
        /// added for large counts.
        /// </summary>
        public static long DateTimeTo2001(DateTime time)
        {
            try
            {
                if (time == DateTime.MinValue)
                    return 0;

                DateTime dt = new DateTime(2001, 1, 1,
                    8, 0, 0, CultureInfo.InvariantCulture.Calendar);

                return (long)time.Subtract(dt).TotalSeconds;

            }
            catch
            {
                throw;
            }
        }
    }
}
