using System;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Maps file extensions (without the dot) to MIME types and both to media kinds.
    /// </summary>
    public static class MimeTypes
    {
        /// <summary>
        /// Extension and MIME type pairs. The first pair with an extension gives its type, the first
        /// with a type gives its extension; later pairs add other spellings.
        /// </summary>
        private static readonly string[,] Map =
        {
            { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "jpg", "image/jpg" }, { "png", "image/png" },
            { "gif", "image/gif" }, { "bmp", "image/bmp" }, { "tif", "image/tiff" }, { "tiff", "image/tiff" },
            { "heic", "image/heic" }, { "webp", "image/webp" },
            { "mp3", "audio/mpeg" }, { "mp3", "audio/mp3" }, { "m4a", "audio/mp4" }, { "aac", "audio/aac" },
            { "amr", "audio/amr" }, { "wav", "audio/wav" }, { "wav", "audio/x-wav" }, { "ogg", "audio/ogg" },
            { "wma", "audio/x-ms-wma" }, { "mid", "audio/midi" },
            { "mp4", "video/mp4" }, { "m4v", "video/x-m4v" }, { "mov", "video/quicktime" }, { "3gp", "video/3gpp" },
            { "3g2", "video/3gpp2" }, { "avi", "video/x-msvideo" }, { "wmv", "video/x-ms-wmv" }, { "mkv", "video/x-matroska" },
            { "vcf", "text/x-vcard" }, { "vcf", "text/vcard" }, { "txt", "text/plain" }, { "ics", "text/calendar" },
            { "html", "text/html" }, { "smil", "application/smil" }, { "pdf", "application/pdf" },
            { "apk", "application/vnd.android.package-archive" },
        };

        /// <summary>
        /// "jpg" for "image/jpeg"; null when the type is not known.
        /// </summary>
        public static string ExtensionByMimeType(string mimeType)
        {
            return Find(mimeType, 1, 0);
        }

        /// <summary>
        /// "image/jpeg" for "jpg" or ".JPG"; null when the extension is not known.
        /// </summary>
        public static string MimeTypeByExtension(string extension)
        {
            return extension == null ? null : Find(extension.TrimStart('.'), 0, 1);
        }

        public static string MimeTypeByFileName(string fileName)
        {
            return fileName == null ? null : MimeTypeByExtension(Path.GetExtension(fileName));
        }

        /// <summary>
        /// The kind named by the type's first part (image, audio, video); a vCard is Text (the kind a
        /// message part of type text/x-vcard has), other text TextFile; an Android package is App;
        /// anything else is Unknown.
        /// </summary>
        public static MediaType MediaTypeByMimeType(string mimeType)
        {
            string type = (mimeType ?? string.Empty).Trim().ToLowerInvariant();
            if (type.StartsWith("image/")) return MediaType.Image;
            if (type.StartsWith("audio/")) return MediaType.Audio;
            if (type.StartsWith("video/")) return MediaType.Video;
            if (type.StartsWith("text/")) return type.Contains("vcard") ? MediaType.Text : MediaType.TextFile;
            if (type == "application/vnd.android.package-archive") return MediaType.App;
            return MediaType.Unknown;
        }

        public static MediaType MediaTypeByFileName(string fileName)
        {
            return MediaTypeByMimeType(MimeTypeByFileName(fileName));
        }

        private static string Find(string key, int from, int to)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            key = key.Trim();
            for (int i = 0; i < Map.GetLength(0); i++)
            {
                if (string.Equals(Map[i, from], key, StringComparison.OrdinalIgnoreCase))
                {
                    return Map[i, to];
                }
            }
            return null;
        }
    }
}
