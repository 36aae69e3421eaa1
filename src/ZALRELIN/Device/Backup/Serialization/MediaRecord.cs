/*
 * File media record that also stores its media category.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class MediaRecord : FileMediaRecord
    {
        public MediaCategoryType Category;
    }
}
