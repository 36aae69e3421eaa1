/*
 * Favorite folder record with ids, a cover media id, a subclass and its nested item records.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class FavoriteFolderRecord : BaseFolderRecord
    {
        public long Id;

        public long DefaultFolderId;
        
        public long CoverMediaId;

        public FavoriteSubClass SubClass;

        public FavoriteItemRecord[] Items;
    }
}
