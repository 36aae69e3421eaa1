using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALRELIN.Device.Backup.Archive
{
    /// <summary>
    /// Collects an entry's bytes in memory and adds them to the zip's update when closed.
    /// </summary>
    internal class ZipEntryStream : MemoryStream
    {
        private ZipFile zipFile;
        private string entryName;
        private CompressionMethod compressionMethod;

        public ZipEntryStream(ZipFile zipFile, string entryName, CompressionMethod compressionMethod)
        {
            this.zipFile = zipFile;
            this.entryName = entryName;
            this.compressionMethod = compressionMethod;
        }

        protected override void Dispose(bool disposing)
        {
            // The field is cleared before adding, so a second Dispose cannot add the same entry
            // twice.
            ZipFile zipFile = this.zipFile;
            this.zipFile = null;
            if (disposing && zipFile != null)
            {
                // ToArray copies the bytes, so the data source stays valid after the base Dispose
                // closes this buffer.
                zipFile.Add(new StaticDataSource(new MemoryStream(ToArray())), entryName, compressionMethod);
            }
            base.Dispose(disposing);
        }
    }
}
