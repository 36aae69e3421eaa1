using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// URL text decoding through the coder the program sets at its start, or through System.Uri
    /// when none is set.
    /// </summary>
    public static class CocoaBag
    {
        private static IURLCoder coder;

        public static void InitializeURLCoder(IURLCoder urlCoder)
        {
            coder = urlCoder;
        }

        public static string RemovingPercentEncoding(string text)
        {
            if (coder != null)
            {
                return coder.RemovingPercentEncoding(text);
            }
            return string.IsNullOrEmpty(text) ? text : Uri.UnescapeDataString(text);
        }
    }
}
