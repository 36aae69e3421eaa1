/*
 * Android app operations; each returns an IAsyncTask and takes a completed callback plus a
 * userState that is passed back to it.
 */
namespace ZALRELIN.Device
{
    public interface IAndroidDeviceAppItem
    {
        IAsyncTask MovePlace(
            AppInstallMedia destMedia,
            SyncCompletedHandler completed, object userState);

        IAsyncTask ClearAppdata(SyncCompletedHandler completed, object userState);
        IAsyncTask LoadAllInfo(SyncCompletedHandler completed, object userState);
        IAsyncTask ClearBoot(SyncCompletedHandler completed, object userState);
    }
}
