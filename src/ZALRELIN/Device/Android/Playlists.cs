/*
 * Keeps the device's playlists as one list and tracks their sync state through loading and saving.
 * Load sets Loading and sends a playlist request, and OnLoadPlaylists refills the list from the
 * reply, setting Sync on success or Fail otherwise. Save sets Saving, bundles one save task per
 * changed playlist into a single multi-query task, and OnSavePlaylists sets Sync or Fail from the
 * batch result. Reset returns the state to Ready and empties the list, so a fresh Load is expected
 * before the data is used again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// All playlists on the device, with load and save state kept in syncState.
    /// </summary>
    class Playlists : DataItemList<Playlist, IPlaylist>, IPlaylists
    {
        AndroidDevice device;
        /// <summary>
        /// Starts as Ready; Load, Save and their handlers move it through Loading, Saving, Sync and
        /// Fail, and the internal setter lets other code in the assembly change it directly.
        /// </summary>
        SyncState syncState = SyncState.Ready;
        internal Playlists(AndroidDevice device)
        {
            this.device = device;
        }

        public void Reset()
        {
            this.syncState = SyncState.Ready;
            this.ListClear();
        }

        #region IMobileListSync Members
        public IAsyncTask Load(SyncCompletedHandler callback, Object userState)
        {
            // Set before the request goes out; OnLoadPlaylists replaces it with Sync or Fail once
            // the reply arrives.
            this.syncState = SyncState.Loading;
            return MediaOperator.LoadPlaylists(this.device.Session, this.OnLoadPlaylists, callback, userState);
        }

        void OnLoadPlaylists(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                // The list is cleared only when the reply succeeds, so a failed load keeps the
                // playlists already held.
                this.ListClear();
                PlaylistResponse response = e.GetResponse<PlaylistResponse>();
                if (response.items != null)
                {
                    foreach (PlaylistResponse.PlaylistNode node in response.items)
                    {
                        Playlist pl = new Playlist(this.device, node);
                        this.ListAdd(pl);
                        // Each loaded playlist is accepted right after adding so it enters the
                        // list as clean.
                        pl.AcceptChanges();
                    }
                }
                // Sync is set even when the reply carries no items, which leaves the list empty.
                this.syncState = SyncState.Sync;
            }
            else
            {
                this.syncState = SyncState.Fail;
            }
        }
        #endregion

        #region IMobileWriteSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, Object userState)
        {
            // Passes null for the per-item handler, so only the overall completion is reported.
            return this.Save(allCompleted, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, Object userState)
        {
            this.syncState = SyncState.Saving;
            // OnSavePlaylists is given to the task with allCompleted, so the state is updated from
            // the batch result.
            MultiIQQueryTask task = new MultiIQQueryTask(this.device.Session, this.OnSavePlaylists, allCompleted, userState);
            // Each changed playlist's task is added even when GetSaveTask returned null for it.
            foreach (Playlist item in GetChanges())
            {
                // The per-item handler and the caller's user state are passed to each save task.
                task.Add(item.GetSaveTask(callback, userState));
            }
            // Started only after every changed playlist has been queued, so the batch covers them
            // all.
            task.Start();
            return task;
        }

        void OnSavePlaylists(object sender, SyncCompletedEventArgs args)
        {
            if (args.Result == SyncResult.Success)
            {
                this.syncState = SyncState.Sync;
            }
            else
            {
                this.syncState = SyncState.Fail;
            }
        }
        #endregion

        #region IPlaylists Members

        IPlaylist IPlaylists.Find(object id)
        {
            // The id must be a boxed int; other types make the cast throw.
            return this.Find((int)id);
        }

        /// <summary>
        /// Linear search that returns the first playlist with a matching Id, or null. For example,
        /// with ids 3 and 7, Find(7) returns the second and Find(5) returns null.
        /// </summary>
        public Playlist Find(int id)
        {
            foreach (Playlist pl in this)
            {
                if (pl.Id == id)
                    return pl;
            }

            return null;
        }

        #endregion

        #region IMobileSync Members

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
        }

        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }
            internal set
            {
                this.syncState = value;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                // Reports only Add and Remove, while SupportSyncMethods reports Read and Write.
                return MobileSyncSupports.Add | MobileSyncSupports.Remove;
            }
        }
        #endregion

        #region IPlaylists Members

        public IPlaylist Add(string name)
        {
            Playlist pl = new Playlist(this.device, name);
            // Unlike loaded playlists, no AcceptChanges follows, so the new playlist stays among
            // the changes that the next Save queues.
            this.Add(pl);
            return pl;
        }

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
            get { return base[index]; }
        }
        #endregion

        /// <summary>
        /// Explicit implementation that returns the base list's sync version.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }

    }
}
