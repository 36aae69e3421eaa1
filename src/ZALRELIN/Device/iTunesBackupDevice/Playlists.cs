using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// Playlists the music manager read from the iTunes library. Read-only: adding by name and
    /// saving are not supported.
    /// </summary>
    internal class Playlists : DataItemList<Playlist, IPlaylist>, IPlaylists
    {
        private MusicManager owner;

        public Playlists(MusicManager owner)
        {
            this.owner = owner;
        }

        public SyncState SyncState { get; set; }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        /// <summary>
        /// The music manager fills the list, so loading finishes at once.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public void Add(IPlaylist playlist)
        {
            base.Add((Playlist)playlist);
        }

        public IPlaylist Add(string name)
        {
            throw new NotImplementedException();
        }

        IPlaylist IPlaylists.Find(object id)
        {
            return Find(id);
        }

        IPlaylist IPlaylists.this[int index]
        {
            get { return this[index]; }
        }
    }
}
