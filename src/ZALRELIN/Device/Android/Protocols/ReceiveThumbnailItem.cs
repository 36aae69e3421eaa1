/*
 * Transfer item that fetches a thumbnail of a device media file rather than the file itself: it
 * reuses the base copy loop and only overrides how the source stream is opened.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System.IO;
    using System.Drawing;

    using ZALRELIN.Common;

    using ZALRELIN.Device.Android.Protocols.Packets;

    class ReceiveThumbnailItem : ReceiveTransferItem
    {
        int sourceFileId;
        ThumbnailType thumbnailType;
        Size thumbSize;

        public ReceiveThumbnailItem(int sourceFileId, string sourcePath, System.IO.Stream destStream, bool ownedDestStream,
            ThumbnailType thumbnailType, Size thumbSize, SyncCompletedHandler completed, object userState)
            : base(sourcePath, destStream, ownedDestStream, completed, userState)
        {
            this.sourceFileId = sourceFileId;
            this.thumbnailType = thumbnailType;
            this.thumbSize = thumbSize;
        }

        internal override AndroidFileStream CreateSourceStream()
        {
            MediaThumbnailQuery query = new MediaThumbnailQuery(sourceFileId, sourcePath, thumbnailType, thumbSize.Width, thumbSize.Height);
            // GetStream fills in the query's port and waits up to 20000 for the reply.
            return AndroidFileStream.GetStream(this.Device, query, 20000);
        }
    }
}
