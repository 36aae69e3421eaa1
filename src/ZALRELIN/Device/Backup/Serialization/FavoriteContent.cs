/*
 * Root object holding the array of favorite folder records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class FavoriteContent
    {
        public FavoriteFolderRecord[] Folders;
    }
}
