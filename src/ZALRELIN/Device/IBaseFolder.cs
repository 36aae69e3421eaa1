/*
 * Media folder basics; GetThumbnail asynchronously writes an image of the given size into the
 * caller's stream.
 */
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IBaseFolder
    {
        string Title { get; set; }
        MediaFolderCategory Category { get; }
        MediaAttributes Attributes { get; }

        IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState);
    }
}
