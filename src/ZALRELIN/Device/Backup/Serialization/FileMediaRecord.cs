/*
 * Adds file naming, path, MIME type and inline thumbnail bytes to media records.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class FileMediaRecord : BaseMediaRecord
    {
        public string FileName;

        public string Extension;

        public string Path;

        public string MimeType;

        public byte[] Thumbnail;
    }
}
