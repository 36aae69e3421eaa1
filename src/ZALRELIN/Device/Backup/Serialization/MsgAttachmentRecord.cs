/*
 * Message attachment stored as a file media record with an id.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class MsgAttachmentRecord : FileMediaRecord
    {
        public long Id;
    }
}
