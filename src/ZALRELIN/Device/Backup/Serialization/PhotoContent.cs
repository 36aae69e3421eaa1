/*
 * Root object holding the array of photo folder records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class PhotoContent
    {
        public PhotoFolderRecord[] Folders;
    }
}
