using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALRELIN.Device.Backup.Archive
{
    /// <summary>
    /// ZipFile helpers the archive layer calls.
    /// </summary>
    internal static class ZipFileExtensions
    {
        /// <summary>
        /// A stream whose bytes become the entry when it is closed; the entry is written with the
        /// update that is in progress, when it is committed.
        /// </summary>
        public static Stream AddStream(this ZipFile zipFile, string entryName, CompressionMethod compressionMethod)
        {
            return new ZipEntryStream(zipFile, entryName, compressionMethod);
        }
    }
}
