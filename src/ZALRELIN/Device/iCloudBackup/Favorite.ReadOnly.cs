using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class Favorite
    {
        /// <summary>
        /// The backup holds no thumbnails and is read only: neither call does any work.
        /// </summary>
        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return new DummyAsyncTask(false, callback, userState);
        }
    }
}
