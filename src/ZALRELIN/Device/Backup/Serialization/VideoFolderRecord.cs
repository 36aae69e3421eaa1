/*
 * Media folder record that nests its video records.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class VideoFolderRecord : MediaFolderRecord
    {
        public VideoRecord[] Items;
    }
}
