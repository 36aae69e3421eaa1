namespace ZALRELIN.Device.iCloudBackup
{
    partial class FavoriteItem
    {
        /// <summary>
        /// The backup is read only: nothing is saved.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return new DummyAsyncTask(false, callback, userState);
        }
    }
}
