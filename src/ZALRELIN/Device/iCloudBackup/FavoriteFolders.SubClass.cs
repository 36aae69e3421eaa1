namespace ZALRELIN.Device.iCloudBackup
{
    partial class FavoriteFolders
    {
        /// <summary>
        /// Every favourite of the photo database is a smart one, so the sub class is not kept.
        /// </summary>
        public IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name)
        {
            return this.Add(defaultFolderId, name);
        }
    }
}
