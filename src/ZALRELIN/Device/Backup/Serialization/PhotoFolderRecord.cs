/*
 * Media folder record that nests its photo records.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class PhotoFolderRecord : MediaFolderRecord
    {
        public PhotoRecord[] Items;
    }
}
