/*
 * Reads typed values from DataRow columns without letting DBNull or a failed conversion escape,
 * and exposes one native system-metrics call. Each SafeGet method indexes the row and returns a
 * fixed fallback for DBNull. Otherwise it converts the value with System.Convert, logs any
 * conversion error through Loger and returns the same fallback.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;
using ZALRELIN.Common;

using System.Runtime.CompilerServices;
using System.Security.Cryptography;
namespace ZALRELIN.Device.BlackBerry10 {
    public static class BBS10Util {
        public const int SM_DBCSENABLED = 42;
        const string iMobileDeviceLib = "@executable_path/../MonoBundle/iMobileDevice.dylib";
        /// <summary>
        /// Resolved by its exact entry-point name from the library named in iMobileDeviceLib.
        /// </summary>
        [DllImport(iMobileDeviceLib, EntryPoint = "GetSystemMetrics", ExactSpelling = true, CharSet = CharSet.Auto)]
        public extern static int GetSystemMetrics(int nIndex);

        /// <summary>
        /// DBNull and unconvertible values both give int.MinValue, so a caller cannot tell them
        /// apart from a stored int.MinValue. "12" gives 12, while "abc" throws FormatException
        /// inside the try and gives int.MinValue. A missing column throws from the row indexer,
        /// which sits outside the try.
        /// </summary>
        public static int SafeGetInt(DataRow row, string name) {
            int result = 0;
            object tr = row[name];
            if (tr is DBNull) {
                result = int.MinValue;
            } else {
                try {
                    result = Convert.ToInt32(tr);
                } catch (Exception ex) {
                    Loger.WriteLine(string.Format("SafeGetInt error:{0}", ex.Message), LogLevel.Error);
                    result = int.MinValue;
                }
            }
            return result;
        }
        /// <summary>
        /// Follows the same rules as SafeGetInt, with long.MinValue as the fallback.
        /// </summary>
        public static long SafeGetLong(DataRow row, string name) {
            long result = 0;
            object tr = row[name];
            if (tr is DBNull) {
                result = long.MinValue;
            } else {
                try {
                    result = Convert.ToInt64(tr);
                } catch (Exception ex) {
                    Loger.WriteLine(string.Format("SafeGetLong error:{0}", ex.Message), LogLevel.Error);
                    result = long.MinValue;
                }
            }
            return result;
        }

        /// <summary>
        /// The fallback is false, so DBNull, a failed conversion and a stored false all read the
        /// same.
        /// </summary>
        public static bool SafeGetBoolean(DataRow row, string name) {
            bool result = false;
            object tr = row[name];
            if (!(tr is DBNull)) {
                try {
                    result = Convert.ToBoolean(tr);
                } catch (Exception ex) {
                    Loger.WriteLine(string.Format("SafeGetBoolean error:{0}", ex.Message), LogLevel.Error);
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// The fallback is string.Empty, both for DBNull and for conversion errors.
        /// </summary>
        public static string SafeGetStr(DataRow row, string name) {
            string result = string.Empty;
            object tr = row[name];
            if (!(tr is DBNull)) {
                try {
                    result = Convert.ToString(tr);
                } catch (Exception ex) {
                    Loger.WriteLine(string.Format("SafeGetStr error:{0}", ex.Message), LogLevel.Error);
                    result = string.Empty;
                }
            }
            return result;
        }
    }
}
