/*
 * Holds the playlists owned by a MusicManager and finds them by int id. Its OnLoad adds nothing
 * and reports success, and MusicManager's load empties it. Sync is declared read-only. The
 * interface members forward to the ReadSyncDataItemList base.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Description of Playlists.
    /// </summary>
    internal class Playlists : ReadSyncDataItemList<Playlist, IPlaylist>, IPlaylists
    {
        MusicManager owner;

        public Playlists(MusicManager owner)
        {
            this.owner = owner;
        }

        #region IPlaylistVideo 成员

        IPlaylist IPlaylists.Find(object id)
        {
            // Unboxes to int, so an id passed as a long or a string throws InvalidCastException.
            return this.Find((int)id);
        }

        /// <summary>
        /// Linear scan that returns the first playlist with that id, or null when none matches or
        /// the list is empty.
        /// </summary>
        public Playlist Find(int id)
        {
            foreach (Playlist list in this)
            {
                if (list.Id == id)
                {
                    return list;
                }
            }
            return null;
        }

        #endregion

        #region IPlaylistVideoSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read; }
        }

        public IPlaylist Add(string name)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, 
                                     SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
        
        #endregion

        /// <summary>
        /// Returns true to report success even though no playlists are read.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        #region IPlaylists 成员

        bool IPlaylists.Contains(IPlaylist value)
        {
            return base.Contains(value);
        }

        void IPlaylists.Clear()
        {
            base.Clear();
        }

        bool IPlaylists.Remove(IPlaylist value)
        {
            return base.Remove(value);
        }

        void IPlaylists.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IPlaylist IPlaylists.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        #endregion
    }
}
