using System.IO;
using System.Text;

namespace ZALRELIN.Common
{
    public static class PathUtils
    {
        /// <summary>
        /// Characters no file name may hold on the systems backups are carried between.
        /// </summary>
        private const string FileNameInvalidChars = "\\/:*?\"<>|";

        /// <summary>
        /// Characters no path may hold; separators and ':' are allowed.
        /// </summary>
        private const string PathInvalidChars = "*?\"<>|";

        public static string ReplaceFileNameInvalidChars(string name, char replacement)
        {
            return Replace(name, FileNameInvalidChars, replacement);
        }

        public static string ReplacePathInvalidChars(string path, char replacement)
        {
            return Replace(path, PathInvalidChars, replacement);
        }

        public static string Combine(params string[] parts)
        {
            return Path.Combine(parts);
        }

        /// <summary>
        /// Replaces each invalid or control character; null stays null.
        /// </summary>
        private static string Replace(string text, string invalid, char replacement)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(text);
            for (int i = 0; i < sb.Length; i++)
            {
                if (char.IsControl(sb[i]) || invalid.IndexOf(sb[i]) >= 0)
                {
                    sb[i] = replacement;
                }
            }
            return sb.ToString();
        }
    }
}
