/*
 * Reads an iTunes library file into tracks and playlists for a music-mode backup device, and
 * publishes summaries of them through the static lists in BackupDiretoryManager. OnLoad is the
 * only place that fills the private track list and playlist set, and it also clears and refills
 * BackupDiretoryManager.PlayList and TransferPlaylistIds. The Musics and Playlists properties
 * return new lists filtered by the transfer choices held in BackupDiretoryManager, so what they
 * show follows SetTransferMusics and TransferPlaylistIds without a reload. After a successful load
 * the library stream stays open until DisposeStream runs, either from the next load or from the
 * device's DisConnect.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Syromex.iTunes;
using ZALRELIN.Device.Backup;
using PlaylistItem = Syromex.iTunes.PlaylistItem;
using System.Xml.Serialization;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class MusicManager : ReadSync, IMusicManager
    {
        private iTunesBackupDevice device;
        private MusicList musicList;
        /// <summary>
        /// This field is replaced by a new empty set at every load, so the Playlists getter only
        /// reads the latest library.
        /// </summary>
        private Playlists playlists;

        /// <summary>
        /// 输入流
        /// </summary>
        private Stream musicFileStream;

        #region construct destruct
        /// <summary>
        /// 初始化类<see cref="MusicManager"/>的实例
        /// </summary>
        /// <param name="device"></param>
        public MusicManager(iTunesBackupDevice device)
        {
            this.device = device;
            this.musicList = new MusicList(this);
            this.playlists = new Playlists(this);
        }
        #endregion

        public iTunesBackupDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// 播放列表
        /// </summary>
        public IPlaylists Playlists
        {
            get 
            {
                // Each read builds a new collection holding only the playlists whose id is in
                // TransferPlaylistIds. OnLoad adds every loaded playlist id there, so right after
                // a load all of them are returned until ids are taken out of that shared list.
                Playlists list = new Playlists(this);
                list.SyncState = SyncState.Success;
                IPlaylist pl;
                foreach (Playlist l in this.playlists)
                {
                    pl = l;
                    // The id is turned to text and parsed as a long so it can be compared with the
                    // long ids stored in TransferPlaylistIds. A non-numeric id would make
                    // long.Parse throw FormatException.
                    if (BackupDiretoryManager.TransferPlaylistIds.Contains(long.Parse(pl.Id.ToString())))
                        list.Add(pl);
                }
                return list;
            }
        }

        /// <summary>
        /// 歌曲列表
        /// </summary>
        public IAudioList Musics
        {
            get
            {
                // Each read returns a new list. When TransferMusics is empty, every loaded song
                // passes; otherwise a song is kept only if some entry has the same ID text and is
                // marked true. For example, TransferMusics {5: true, 7: false} keeps track 5 and
                // drops track 7 and any song that is not listed.
                MusicList list = new MusicList(this);

                IAudio audio;
                foreach (Music music in this.musicList)
                {
                    audio = music;
                    if (BackupDiretoryManager.TransferMusics.Count > 0)
                    {
                        foreach (var e in BackupDiretoryManager.TransferMusics)
                        {
                            // IDs are compared as strings, so MusicDetail.ID and audio.Id match
                            // when their text agrees even if their types differ. Every song scans
                            // the whole dictionary, so the work grows with songs times entries.
                            if (e.Key.ID.ToString() == audio.Id.ToString() && e.Value)
                            {
                                list.Add(music);
                                break;
                            }
                        }
                    }
                    else
                    {
                        list.Add(music);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// 艺术家列表
        /// </summary>
        public IAudioCategoryList Artists
        {
            get { return null; }
        }

        /// <summary>
        /// 专辑列表
        /// </summary>
        public IAudioCategoryList Albums
        {
            get { return null; }
        }

        /// <summary>
        /// 流派列表
        /// </summary>
        public IAudioCategoryList Genres
        {
            get { return null; }
        }

        /// <summary>
        /// 支持的媒体文件扩展名
        /// </summary>
        public string[] SupportFileExtensions
        {
            get
            {
                // OnLoad also uses this list as a stricter filter for compilation tracks: a
                // compilation whose extension is not listed here is skipped.
                return new string[] { "*", "mp3", "mp2", "aac", "ogg", "m4a", "flac", "wav" };
            }
        }

        /// <summary>
        /// IPOD设备支持的格式信息
        /// </summary>
        public IEncodeParams EncodeParams
        {
            get
            {
                // The encoding settings come from the screen size in the device's DeviceInfo, with
                // the audio media type and a generic platform id.
                return Conversion.EPEncodeParams.Build(this.device.DeviceInfo.ScreenSize, MediaType.Audio, MobilePlatformID.Other);
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Audio; }
        }

        /// <summary>
        /// Runs one load in this order: reset the shared state, return Success with empty lists if
        /// the library file is missing, parse the library, add the playable tracks, then build
        /// playlists from those tracks. Any exception sets Failure, closes the stream and returns
        /// false.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clears the shared playlist summaries before a reload so entries are not duplicated.
            // TransferPlaylistIds and this.playlists are also reset.
            this.musicList.ListClear();
            this.playlists = new Playlists(this);
            BackupDiretoryManager.TransferPlaylistIds.Clear();
            BackupDiretoryManager.PlayList.Clear();


            // For a device made by GetMusicDevice, this path lies inside the ITunesFolder given to
            // its BackupDiretoryInfo.
            string musicFilePath = this.Device.BackupDiretoryInfo.ITunesMusicLibraryITLPath;

            if (!File.Exists(musicFilePath))
            {
                // A missing library is not an error. The state is Success, there are no tracks or
                // playlists, and PlayList stays empty without even the "All" entry.
                base.syncState = SyncState.Success;
                return true;
            }

            try
            {
                List<MusicDetail> allMusicIds = new List<MusicDetail>();

                // Any stream left from an earlier load is closed before the file is reopened.
                // FileShare.None makes every other open of this file fail while the handle is
                // held.
                this.DisposeStream();
                this.musicFileStream = File.Open(musicFilePath, FileMode.Open, FileAccess.Read, FileShare.None);
                iTunesLibrary library = iTunesLibrary.FromStream(this.musicFileStream);


                if (library.Tracks != null && library.Tracks.Count > 0)
                {
                    // A track can be admitted by its extension through supportExtension, but
                    // unSupportExtension then rejects it even if it passed by media kind or
                    // playlist membership, so the reject list wins. For example, a "mov" track
                    // with MediaKind 1 is still skipped.
                    List<string> supportExtension = new List<string>(new string[] { "mp2", "mp3", "m4a", "m4b", "m4r", "aac", "wav", "aif", "aiff" });
                    List<string> unSupportExtension = new List<string>(new string[] { "mp4", "3gp", "m4v", "mov", "m4p" });
                    List<string> filterExt = new List<string>(this.SupportFileExtensions);
                    // These are the track ids in the library's Music playlist. Any track listed
                    // there becomes a candidate whatever its media kind or extension.
                    List<int> playlistSongIndex = new List<int>();

                    //先获取播放列表歌曲ID加载mp3, m4a音频
                    foreach (PlaylistItem playitem in library.Playlists.Music.Items)
                    {
                        playlistSongIndex.Add(playitem.TrackId);
                    }


                    foreach (Track obj in library.Tracks)
                    {
                        string path = obj.Path;
                        if (string.IsNullOrEmpty(path)) continue;

                        // The extension is lower-cased and the dot removed, so "Song.MP3" gives
                        // "mp3".
                        string pathExtension = System.IO.Path.GetExtension(path).Replace(".", string.Empty).ToLower();
                        // A track qualifies through any one of three tests: media kind 1,
                        // membership in the Music playlist, or a supported extension.
                        if (obj.MediaKind == 1 || playlistSongIndex.Contains(obj.Id) || supportExtension.Contains(pathExtension))
                        {
                            //过滤
                            if (unSupportExtension.Contains(pathExtension)) continue;
                            // Tracks whose file is absent on this computer are left out, so they
                            // never reach allMusicIds or any playlist.
                            if (!File.Exists(path))continue;
                            // Compilation tracks must also pass the stricter SupportFileExtensions
                            // list. For example, an "aiff" compilation passes the first test by
                            // its extension but is dropped here, while a non-compilation "aiff"
                            // track is kept.
                            if (obj.IsCompilation && !filterExt.Contains(pathExtension))
                            {
                                continue;
                            }

                            Music m = new Music(obj);
                            this.musicList.ListAdd(m);

                            // Only the id and size go into the summary, and the playlist building
                            // below finds songs by this id.
                            MusicDetail mm = new MusicDetail(obj.Id, obj.Size);
                            allMusicIds.Add(mm);
                        }

                    }
                }

                // The first PlayList entry has id -1 and holds every kept track. Its name is a
                // localized text, with "All" as the fallback.
                PlayListInfo playListAll = new PlayListInfo(-1, DORLAVIO.Localization.ML.GetText("INF_AllMusic", "All"), allMusicIds.ToArray());
                BackupDiretoryManager.PlayList.Add(playListAll);

                if (library.Playlists != null && library.Playlists.Count > 0)
                {
                    // Playlist ids start at 1 and rise in library order, skipping master and
                    // category lists, so they differ from the library's own playlist ids.
                    int id=1;
                    foreach (Syromex.iTunes.Playlist item in library.Playlists)
                    {
                        //0: the master list (all tracks, the "All" entry above), 1: category lists
                        if (item.Kind == Syromex.iTunes.PlaylistKind.Master || item.Kind == Syromex.iTunes.PlaylistKind.Category) continue;

                        List<MusicDetail> playListAllMusicIds = new List<MusicDetail>();
                        if (item.Items != null && item.Items.Count > 0)
                        {
                            List<PlaylistItem> lostMusics = new List<PlaylistItem>();
                            for (int i = 0; i < item.Items.Count; i++)
                            {
                                int trackId = item.Items[i].TrackId;
                                // Each item is found by a linear search. An item whose track was
                                // filtered out above is collected in lostMusics.
                                MusicDetail tmp = allMusicIds.Find(t => t.ID == trackId);
                                if (tmp != null)
                                {
                                    // Inserting at 0 stores the songs in reverse playlist order:
                                    // items for tracks 3, 8, 5 give 5, 8, 3.
                                    playListAllMusicIds.Insert(0, tmp);
                                }
                                else lostMusics.Add(item.Items[i]);
                            }

                            // Removal waits until the loop ends because the loop walks item.Items
                            // by index. As a result, item.Items holds only kept tracks when it is
                            // wrapped on the next line.
                            lostMusics.ForEach(t => item.Items.Remove(t));
                        }


                        Playlist p = new Playlist(item);
                        p.Id = id++;
                        this.playlists.Add(p);

                        PlayListInfo playListAllItem = new PlayListInfo(p.Id, item.Name, playListAllMusicIds.ToArray());
                        // Each playlist summary is inserted at index 1, after "All" but before
                        // earlier playlists, so PlayList ends up in reverse library order:
                        // playlists A, B, C give All, C, B, A.
                        BackupDiretoryManager.PlayList.Insert(1, playListAllItem);

                        // Every loaded playlist starts out chosen for transfer.
                        BackupDiretoryManager.TransferPlaylistIds.Add(p.Id);
                    }

                }

                base.syncState = SyncState.Success;
            }
            catch (Exception e)
            {
                // The exception is only written to trace output. Callers learn of it through the
                // Failure state and the false result.
                System.Diagnostics.Trace.WriteLine(e);

                base.syncState = SyncState.Failure;
                this.DisposeStream();
                return false;
            }


            return true;
        }


        private void GetTrackDetailFromXml()
        {
            this.musciProtectDic.Clear();
            string file = this.Device.BackupDiretoryInfo.ITunesMusicLibraryXMLPath;
            NSDictionary nsDic = NSDictionary.FromFile(file);

            var obj = nsDic["Tracks"];
            if (obj != null)
            {
                NSDictionary tracksDic = obj as NSDictionary;

                foreach (var item in tracksDic)
                {
                    this.musciProtectDic.Add(int.Parse(item.Key), false);
                    NSDictionary info = item.Value as NSDictionary;
                    if (info.ContainsKey("Protected"))
                    {
                        this.musciProtectDic[int.Parse(item.Key)] = bool.Parse(info["Protected"].ToString());
                    }
                }
            }           


        }
        /// <summary>
        /// iTunesTrackXml
        /// </summary>
        internal class iTunesTrackXml
        {
            public int ID
            {
                get;
                set;
            }
            public bool Protected
            {
                get;
                set;
            }
        }

        /// <summary>
        /// iTunesTrack
        /// </summary>
        internal class iTunesTrack
        {
            #region Property

 
            #endregion
        }

        Dictionary<int, bool> musciProtectDic = new Dictionary<int, bool>();

        /// <summary>
        /// 释放IPOD设备音乐数据库文件句柄
        /// </summary>
        public void DisposeStream()
        {
            // A second call does nothing, because the field is set to null after the stream is
            // disposed.
            if (this.musicFileStream != null)
            {
                this.musicFileStream.Dispose();
                this.musicFileStream = null;
            }
        }

        #region IMobileSync
        /// <summary>
        /// 支持的同步方法（注：即不支持的操作方法）
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Add | MobileSyncMethods.Modify | MobileSyncMethods.Delete;
            }
        }

        #endregion

  
        #region 实现IMobileWriteSync

        /// <summary>
        /// 保存单个或多个修改到设备
        /// </summary>
        /// <param name="allCompleted"></param>
        /// <param name="itemCompleted"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 保存当前修改到设备
        /// </summary>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IMobilePrepareSaveSync 实现
        /// <summary>
        /// 清除所有数据
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 准备前从设备上载入
        /// </summary>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
