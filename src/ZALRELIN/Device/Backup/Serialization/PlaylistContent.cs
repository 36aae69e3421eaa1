/*
 * Root object holding the array of playlist records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class PlaylistContent
    {
        public PlaylistRecord[] Playlists;
    }
}
