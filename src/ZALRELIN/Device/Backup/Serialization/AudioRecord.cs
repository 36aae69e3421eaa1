/*
 * Audio entry that adds nothing to the playable media fields it inherits.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class AudioRecord : PlayableMediaRecord
    {

    }
}
