/*
 * Keeps the device's music list in a single "Music.list" file through the device FileManager.
 * OnLoad, run by the ReadSync load task, rebuilds the MusicList from that file's records. OnSave,
 * run by the ReadWriteSync save task, writes the list's records back. Artist, album and genre
 * views are not provided, and playlists are created from the device here but not loaded or saved
 * by this class.
 */
using ZALRELIN.Conversion;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    class MusicManager : ReadWriteSync, IMusicManager
    {
        const string MusicListFileName = "Music.list";

        private MusicList musicList;
        private Playlists playLists;

        public MusicManager(BackupDevice device)
        {
            this.device = device;
            this.musicList = new MusicList(this);
            this.playLists = new Playlists(device);
        }

        private BackupDevice device;

        #region IMobileDataSync 成员

        public BackupDevice Device
        {
            get
            {
                return this.device;
            }
        }

        #endregion

        #region IMusicManager 成员

        public IAudioList Musics
        {
            get
            {
                return this.musicList;
            }
        }

        public IPlaylists Playlists
        {
            get
            {
                return this.playLists;
            }
        }

        /// <summary>
        /// 音乐分类艺术家，目前不支持
        /// </summary>
        public IAudioCategoryList Artists
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 音乐分类专辑，目前不支持
        /// </summary>
        public IAudioCategoryList Albums
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 音乐分类流派，目前不支持
        /// </summary>
        public IAudioCategoryList Genres
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// The same array instance is returned on every read, so a change made by one caller is
        /// seen by all.
        /// </summary>
        private static string[] supportFileExtensions = new string[] { "*", "mp3", "mp2", "aac", "ogg", "m4a", "flac", "wav" };
        public string[] SupportFileExtensions
        {
            get
            {
                return supportFileExtensions;
            }
        }

        #endregion

        #region IMediaCapacitate 成员

        public IEncodeParams EncodeParams
        {
            get
            {
                // Built anew on each read from the device's screen size.
                return EPEncodeParams.Build(this.device.DeviceInfo.ScreenSize, MediaType.Audio, MobilePlatformID.AllDevice);
            }
        }

        #endregion

        #region IMediaCapacitability 成员

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.CanRead | MediaCapacitability.CanWrite | MediaCapacitability.CanNewFile;
            }
        }

        #endregion

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Existing tracks are dropped first, so a reload replaces the list rather than
            // appending to it.
            this.musicList.ListClear();

            MusicContent czc = this.device.FileManager.LoadPList<MusicContent>(MusicListFileName);
            // A null result leaves the list empty and the load still succeeds, so the state
            // becomes Fetched.
            if (czc != null)
            {
                foreach (AudioRecord item in czc.Musics)
                {
                    Music music = new Music(this, item);
                    this.musicList.ListAdd(music);
                    // Accepted right after adding, so tracks read from the file start with no
                    // pending change.
                    music.AcceptChanges();
                }
            }
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {

            MusicContent mc = new MusicContent();
            this.musicList.AcceptChanges();
            mc.Musics = this.musicList.GetRecords<AudioRecord>();
            // If writing fails, false is returned and the second AcceptChanges is skipped; saving
            // does not touch the sync state.
            bool result = this.device.FileManager.SavePList(MusicListFileName, mc);
            if (result)
            {
                this.musicList.AcceptChanges();
            }
            return result;
        }
    }
    
}
