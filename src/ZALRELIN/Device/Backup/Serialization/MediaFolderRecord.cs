/*
 * Folder record that adds a numeric id and a path.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class MediaFolderRecord : BaseFolderRecord
    {
        public long Id;
        public string Path;
    }
}
