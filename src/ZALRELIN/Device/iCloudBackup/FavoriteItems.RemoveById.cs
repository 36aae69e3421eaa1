namespace ZALRELIN.Device.iCloudBackup
{
    partial class FavoriteItems
    {
        /// <summary>
        /// Removes the item whose id (a FavoriteItemId) is given; false when there is none.
        /// </summary>
        public bool RemoveById(object id)
        {
            IFavoriteItem item = this.FindById((FavoriteItem.FavoriteItemId)id);
            return item != null && base.Remove(item);
        }
    }
}
