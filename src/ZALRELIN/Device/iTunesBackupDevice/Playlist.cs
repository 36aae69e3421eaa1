/*
 * Wraps a playlist from the iTunes library as a device playlist. The constructor copies the name
 * and builds one entry per track, in library order. Every smart, shuffle, folder, order and time
 * property returns a fixed default. Id stays at the record default of 0 until it is set through
 * its setter.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A playlist of the iTunes library (music mode): its name and the ids of its songs.
    /// </summary>
    internal class Playlist : DeviceObject<Playlist.ListRecord>, IPlaylist
    {
        private PlaylistItems items;

        public Playlist(Syromex.iTunes.Playlist playlist)
        {
            Record.title = playlist.Name;
            items = new PlaylistItems();
            foreach (Syromex.iTunes.PlaylistItem item in playlist.Items)
            {
                // The second argument is the count before the add, so the first track gets 0 and
                // the third gets 2.
                items.ListAdd(new PlaylistEntry(item.TrackId, items.Count));
            }
        }

        /// <summary>
        /// The number the music manager gives the playlist, from 1 in library order.
        /// </summary>
        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        /// <summary>
        /// Returns the same number as Id, boxed for id-keyed lookups such as Playlists.Find.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public MediaFolderCategory Category
        {
            // Fixed at Virtual for every playlist.
            get { return MediaFolderCategory.Virtual; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        public IAsyncTask GetThumbnail(Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            // No task is started and completed is never called, so callers get null and no
            // callback.
            return null;
        }

        public PlaylistKind Kind
        {
            get { return PlaylistKind.Normal; }
        }

        public bool IsSmart
        {
            get { return false; }
        }

        public bool IsFolder
        {
            get { return false; }
        }

        public bool Shuffled
        {
            get { return false; }
        }

        public bool ShuffleItems
        {
            get { return false; }
        }

        public object ParentId
        {
            get { return null; }
        }

        public int PlayOrder
        {
            get { return 0; }
        }

        public DateTime AddedTime
        {
            get { return DateTime.MinValue; }
        }

        public DateTime ModifiedTime
        {
            get { return DateTime.MinValue; }
        }

        public byte[] SmartCriteria
        {
            get { return null; }
        }

        public byte[] SmartInfo
        {
            get { return null; }
        }

        public IPlaylistItems Items
        {
            get { return items; }
        }

        /// <summary>
        /// Holds only the id and the title; the track entries are kept in the items field, not in
        /// the record.
        /// </summary>
        internal class ListRecord : DataRecord
        {
            public int id;
            public string title;
        }
    }
}
