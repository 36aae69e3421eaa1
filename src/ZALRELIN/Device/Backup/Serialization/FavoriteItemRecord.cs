/*
 * Links one media id to a favorite folder through FolderId.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class FavoriteItemRecord : DataRecord
    {
        public long Id;
        public long FolderId;
        public long MediaId;
    }
}
