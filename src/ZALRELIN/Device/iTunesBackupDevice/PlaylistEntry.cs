/*
 * Holds one playlist entry in a DataItem record of track id and order. Id and MediaId both return
 * the track id, so finding an entry by its id and by its song is the same lookup; Media stays null
 * until assigned.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A song of a playlist, by its track id.
    /// </summary>
    internal class PlaylistEntry : DataItem<PlaylistEntry.ItemRecord>, IPlaylistItem
    {
        public PlaylistEntry(int trackId, int order)
        {
            Record.trackId = trackId;
            Record.order = order;
        }

        public object Id
        {
            get { return Record.trackId; }
        }

        public object MediaId
        {
            get { return Record.trackId; }
        }

        public int Order
        {
            get { return Record.order; }
            set { Record.order = value; }
        }

        /// <summary>
        /// Not filled from the record; null until a caller sets it.
        /// </summary>
        public IPlayableMedia Media { get; set; }

        internal class ItemRecord : DataRecord
        {
            public int trackId;
            public int order;
        }
    }
}
