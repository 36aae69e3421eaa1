/*
 * Keeps a playlist's entries. Add converts the media id to an int track id and appends an entry
 * whose order is the count before adding, so three adds give orders 0, 1 and 2.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The songs of a playlist; items are found by track id.
    /// </summary>
    internal class PlaylistItems : DataItemList<PlaylistEntry, IPlaylistItem>, IPlaylistItems
    {
        public IPlaylistItem Add(object mediaId)
        {
            // Convert.ToInt32 throws on text that is not a number or is out of int range; "42"
            // gives track 42.
            PlaylistEntry item = new PlaylistEntry(Convert.ToInt32(mediaId), Count);
            base.Add(item);
            return item;
        }

        public IPlaylistItem FindById(object id)
        {
            // Searches by Id, which is the entry's track id.
            return Find(id);
        }

        public bool RemoveById(object id)
        {
            return Remove(Find(id));
        }

        IPlaylistItem IPlaylistItems.this[int index]
        {
            get { return this[index]; }
        }
    }
}
