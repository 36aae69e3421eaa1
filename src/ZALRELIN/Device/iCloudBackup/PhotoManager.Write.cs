namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The write side of the manager: the backup is read only, so nothing is saved or cleared and
    /// each call hands back a task that has already failed.
    /// </summary>
    internal partial class PhotoManager
    {
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return new DummyAsyncTask(false, allCompleted, userState);
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return new DummyAsyncTask(false, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }
    }
}
