/*
 * Keeps the device's music library in memory and synchronises it with an Android device over IQ
 * queries. Load requests songs page by page, and OnLoadMusics rebuilds the music list and the
 * album, artist and genre lists, merging in songs created locally and not yet confirmed by the
 * device. Save gathers a save task from each changed Music into one multi-query task, and ClearAll
 * removes all playlists and audio on the device. syncState moves through Loading, Saving, Done and
 * Failed as these callbacks run, and PrepareSave relies on it to decide whether a reload is
 * needed.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class MusicManager : IMusicManager
    {
        /// <summary>
        /// Cached extension list, filled the first time the device's OS version parses with a
        /// non-zero major number.
        /// </summary>
        string[] supportExtensions;

        AndroidDevice device;

        MusicList musicList;
        MusicCategoryList albums,
            genres, artists;
        Playlists playlists;

        SyncState syncState;

        /// <summary>
        /// Locally created songs collected on the first page of a load, keyed by their lower-cased
        /// path, so that a device node with the same path reuses the existing object.
        /// </summary>
        Dictionary<string, Music> newCreatedMusicDic = new Dictionary<string, Music>();
        /// <summary>
        /// Category lookups by device id, cleared only at the first page of each load, so that ids
        /// repeated across pages map to one category object.
        /// </summary>
        Dictionary<int, MusicCategory> albumDic = new Dictionary<int, MusicCategory>();
        Dictionary<int, MusicCategory> artistDic = new Dictionary<int, MusicCategory>();
        Dictionary<int, MusicCategory> genreDic = new Dictionary<int, MusicCategory>();

        #region Initial and reset band

        public MusicManager(AndroidDevice device)
        {
            this.device = device;
            musicList = new MusicList(this);
            albums = new MusicCategoryList() { };
            artists = new MusicCategoryList() { };
            genres = new MusicCategoryList() { };
            playlists = new Playlists(device) { };
        }
        #endregion

        #region Static member band

        /// <summary>
        /// Full list, including flac, used for OS version 3.1 and later and whenever the version
        /// cannot be read.
        /// </summary>
        static string[] supportFileExtensions = new string[] { "mp3", "aac", "ogg", "m4a", "flac", "wav" };
        static string[] supportFileNoFlacExtensions = new string[] { "mp3", "aac", "ogg", "m4a", "wav" };
        #endregion
        /// <summary>
        /// Returns the manager to its unloaded state, emptying all lists without touching the
        /// device.
        /// </summary>
        internal void Reset()
        {
            syncState = SyncState.Default;
            musicList.ListClear();
            albums.Clear();
            genres.Clear();
            artists.Clear();

            playlists.Reset();
        }

        #region Load from device band

        /// <summary>
        /// Loads with a page size of 20 and no per-page callback.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return Load(20, null, callback, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Loading;
            return MediaOperator.LoadMusics(device.Session, pageSize, OnLoadMusics, pageCompleted, completed, userState);
        }
        #endregion


        #region Save to device band

        /// <summary>
        /// Save all changed musics to device.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        /// <summary>
        /// Sets Saving and queues one task for each changed song. Only a successful overall result
        /// moves the state to Done; after a failure it stays Saving.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allcompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            syncState = SyncState.Saving;
            MultiIQQueryTask qtask = new MultiIQQueryTask(device.Session, OnSaveMusices, allcompleted, userState);
            foreach (Music music in musicList.GetChanges())
            {
                qtask.Add(music.GetSaveTask(itemCompleted, userState));
            }
            qtask.Start();
            return qtask;
        }

        private void OnSaveMusices(object sender, SyncCompletedEventArgs args)
        {
            if (args.Result == SyncResult.Sucess)
            {
                syncState = SyncState.Done;
            }
        }

        #endregion

        #region Private processor

        /// <summary>
        /// Returns null for a missing node. The first node seen with a given id creates the
        /// category and appends it to the list; later nodes with that id get the same object even
        /// if their name differs.
        /// </summary>
        MusicCategory CheckAddCategory(MediaCategoryNode node, Dictionary<int, MusicCategory> dict, MusicCategoryList list)
        {
            MusicCategory musicCategory = null;
            if (node != null)
            {
                if (!dict.TryGetValue(node.id, out musicCategory))
                {

                    musicCategory = new MusicCategory(node.id, node.name);
                    dict.Add(node.id, musicCategory);
                    list.Add(musicCategory);


                }
            }
            return musicCategory;
        }

        /// <summary>
        /// Handles each page of the load reply; any non-response state marks the whole load Failed.
        /// </summary>
        void OnLoadMusics(object sender, IQResponseEventArgs args)
        {
            if (args.State == IQResponseType.response)
            {

                if (args.IsFirstPage)
                {
                    newCreatedMusicDic.Clear();
                    albumDic.Clear();
                    artistDic.Clear();
                    genreDic.Clear();
                    // Walks backwards so that removing by index leaves the remaining indices
                    // valid. Each item is taken out of the list, and only those still flagged
                    // NewCreated are kept aside for matching.
                    for (int i = musicList.Count - 1; i >= 0; i--)
                    {
                        Music child = (Music)musicList[i];
                        musicList.ListRemoveAt(i);

                        if ((child.Attributes & MediaAttributes.NewCreated) == MediaAttributes.NewCreated)
                        {
                            newCreatedMusicDic.Add(child.Path.ToLower(), child);
                        }
                    }
                    musicList.Clear();

                    albums.Clear();
                    artists.Clear();
                    genres.Clear();
                }
                AudioResponse response = args.GetResponse<AudioResponse>();

                if (response.items != null)
                {
                    // These lookups are kept across pages and emptied only on the first page, so
                    // an album, artist or genre id already added by an earlier page is reused.

                    foreach (AudioNode node in response.items)
                    {

                        MusicCategory musicAlbum = CheckAddCategory(node.album, albumDic, albums);

                        MusicCategory musicArtist = CheckAddCategory(node.artist, artistDic, artists);

                        MusicCategory musicGenre = CheckAddCategory(node.genre, genreDic, genres);
                        // Paths are compared after lower-casing, so "/Music/A.mp3" on the device
                        // matches a local "/music/a.mp3".
                        if (!newCreatedMusicDic.TryGetValue(node.path.ToLower(), out Music temp))
                        {
                            temp = new Music(this, node, musicAlbum, musicArtist, musicGenre);
                            musicList.ListAdd(temp);

                        }
                        else
                        {
                            // A matched local song loses its NewCreated flag and takes its id and
                            // metadata from the device, keeping the same object that callers may
                            // hold.
                            temp.ResetNewAdded();
                            temp.Load(node, musicAlbum, musicArtist, musicGenre);

                        }
                        // Commits each loaded song so it starts unchanged.
                        temp.AcceptChanges();
                    }
                }

                // Puts every set-aside local song back through the regular Add, whether matched on
                // this page or not. Songs matched on later pages are already in the list and are
                // only reloaded.
                if (args.IsFirstPage)
                {
                    foreach (Music music in newCreatedMusicDic.Values)
                    {
                        musicList.Add(music);
                    }
                }

                if (args.IsLastPage)
                {
                    syncState = SyncState.Done;
                }
            }
            else
            {
                syncState = SyncState.Failed;
            }
        }

        #endregion

        #region Public process band

        /// <summary>
        /// Sends two remove queries, playlists first and then audio, as one multi-query task whose
        /// overall result is handled by OnClearAll.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            MultiIQQueryTask qtask = new MultiIQQueryTask(device.Session, OnClearAll, completed, userState);
            qtask.Add(new IQPacket(IQPacketType.set, new MediaIQQuery("playlist", MediaAction.remove))
                , OnClearPlaylists, null);
            qtask.Add(new IQPacket(IQPacketType.set, new MediaIQQuery("audio", MediaAction.remove))
                , null, null);
            qtask.Start();
            return qtask;
        }

        /// <summary>
        /// If the bulk playlist removal fails, the playlists are loaded when not already Done,
        /// cleared and saved one by one, blocking on WaitDone. When that save succeeds, the error
        /// is turned into a response so the multi-query can still succeed. In every case the local
        /// playlist list is emptied and marked Done.
        /// </summary>
        void OnClearPlaylists(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.error)
            {
                if (Playlists.SyncState != SyncState.Done)
                {
                    IAsyncTask task = this.Playlists.Load(null, null);
                    task.WaitDone();
                }
                this.Playlists.Clear();
                IAsyncTask task1 = this.Playlists.Save(null, null);
                if (task1.WaitDone())
                {
                    e.State = IQResponseType.response;
                }

                playlists.ListClear();
                playlists.SyncState = SyncState.Done;
            }
            else
            {
                playlists.ListClear();
                playlists.SyncState = SyncState.Done;
            }
        }

        /// <summary>
        /// Only a successful clear empties the local lists; a failure sets Failed and leaves them
        /// as they were.
        /// </summary>
        void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Sucess)
            {
                musicList.ListClear();
                playlists.ListClear();
                artists.Clear();
                albums.Clear();
                genres.Clear();

                syncState = SyncState.Done;
            }
            else
            {
                syncState = SyncState.Failed;
            }

        }


        #endregion

        #region Private functions band

        /// <summary>
        /// Readies the manager before a sync. SyncChanges needs no work and completes at once.
        /// AddNewChanges reloads only when the last sync did not finish with Done.
        /// OverwriteAllChanges wipes the device library. Any other value throws.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.SyncChanges:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.AddNewChanges:
                    if (this.SyncState == SyncState.Done)
                        return new DummyAsyncTask(true, completed, userState);
                    else
                        return this.Load(completed, userState);
                case PurposeOfPrepareSave.OverwriteAllChanges:
                    return this.ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");

            }
        }
        #endregion

        #region Public properties band

        public ZALRELIN.Device.Android.Protocols.Session Session
        {
            get { return device.Session; }
        }


        public AndroidDevice Device
        {
            get { return device; }
        }

        public TransferCoordinator TransferCoord
        {
            get { return device.TransferCoord; }
        }
        #endregion

        #region Implement interface

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.List | MobileSyncMethods.Page; }
        }

        public SyncState SyncState => syncState;


        /// <summary>
        /// Changes to either the songs or the playlists alter the combined version.
        /// </summary>
        public int SyncVersion => ((DataItemListInternal)musicList).SyncVersion + ((DataItemListInternal)playlists).SyncVersion;

        public MobileSyncSupports SyncSupports => MobileSyncSupports.Read | MobileSyncSupports.Write;

        public string[] SupportFileExtensions
        {
            get
            {
                // The try block parses the device OS version. A major version of 0 returns the
                // full list without caching it. A version from 3.1 upward keeps flac, while "2.3"
                // drops it. A string that Version cannot parse, such as "4" with no minor part,
                // throws and falls back to the full list, again uncached.
                if (supportExtensions != null) return supportExtensions;
                try
                {
                    Version ver = new Version(device.DeviceInfo.OSVersion);
                    if (ver.Major == 0)
                    {
                        return supportFileExtensions;
                    }
                    if (ver.CompareTo(new Version(3, 1)) >= 0)//支持flac
                    {
                        supportExtensions = supportFileExtensions;
                    }
                    else
                    {
                        supportExtensions = supportFileNoFlacExtensions;
                    }
                    return supportExtensions;
                }
                catch
                {
                    return supportFileExtensions;
                }
            }
        }

        /// <summary>
        /// A new parameter object is built on every read.
        /// </summary>
        public IEncodeParams EncodeParams => ZALRELIN.Conversion.EPEncodeParams.BuildAudioEncodeParams(MobilePlatformID.Android);

        public MediaCapacitability Capacitabilities => MediaCapacitability.Add | MediaCapacitability.ModifyName | MediaCapacitability.DeleteFromDevice;

        public IAudioList Musics => musicList;
        public IAudioCategoryList Artists => artists;
        public IAudioCategoryList Albums => albums;
        public IAudioCategoryList Genres => genres;


        public IPlaylists Playlists
        {
            get { return playlists; }
        }

        #endregion
    }
}
