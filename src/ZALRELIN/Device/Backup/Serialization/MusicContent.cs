/*
 * Root object holding the array of audio records for music.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class MusicContent
    {
        public AudioRecord[] Musics;
    }
}
