/*
 * Shared base for audio and video records, with id, duration, artist, album, genre and year.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class PlayableMediaRecord : MediaRecord
    {
        public long Id;

        public double Duration;

        public string Artist;

        public string Album;

        public string Genre;

        public int Year;
    }
}
