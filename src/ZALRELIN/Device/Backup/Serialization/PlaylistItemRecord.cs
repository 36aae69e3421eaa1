/*
 * Playlist entry that points at a media id and holds its position in Order.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class PlaylistItemRecord : DataRecord
    {
        public long Id;
        public long MediaId;
        public int Order;
    }
}
