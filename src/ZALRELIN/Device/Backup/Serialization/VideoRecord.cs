/*
 * Video entry that adds a resolution to the playable media fields.
 */
using System.Drawing;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class VideoRecord : PlayableMediaRecord
    {
        public Size Resolution;
    }
}
