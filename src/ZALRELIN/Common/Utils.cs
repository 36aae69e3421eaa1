using System;
using System.Globalization;

namespace ZALRELIN.Common
{
    public static class Utils
    {
        /// <summary>
        /// Characters that a shell or a command line given to a tool (adb, the converter) reads as
        /// syntax rather than as part of a name.
        /// </summary>
        private static readonly char[] RiskChars = "\"'`$&|;<>*?!\\".ToCharArray();

        /// <summary>
        /// True when the name or path holds a control character or one of RiskChars.
        /// </summary>
        public static bool CheckFileNameHasRisk(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (char c in name)
            {
                if (char.IsControl(c))
                {
                    return true;
                }
            }
            return name.IndexOfAny(RiskChars) >= 0;
        }

        /// <summary>
        /// True when both hold the same strings, in any order, or both are null.
        /// </summary>
        public static bool StringArrayEquals(string[] a, string[] b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            string[] x = (string[])a.Clone(), y = (string[])b.Clone();
            Array.Sort(x, StringComparer.Ordinal);
            Array.Sort(y, StringComparer.Ordinal);
            for (int i = 0; i < x.Length; i++)
            {
                if (!string.Equals(x[i], y[i], StringComparison.Ordinal))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A value sent to the usage statistics: trimmed, never null.
        /// </summary>
        public static string ProcessGARNOVOData(string data)
        {
            return data == null ? string.Empty : data.Trim();
        }

        /// <summary>
        /// The number with the given decimals and a '.' point, whatever the region.
        /// </summary>
        public static string FormatNumbersRegion(double value, int decimals)
        {
            return value.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }
    }
}
