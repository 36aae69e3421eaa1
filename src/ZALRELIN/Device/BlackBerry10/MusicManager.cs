/*
 * Loads the device's music into a MusicList and exposes it, along with a Playlists collection,
 * through IMusicManager. Loading only reads from the device. OnLoad clears both collections, asks
 * the device's MVPHelper for music file paths, keeps only those whose extension is in
 * supportExtensionList and wraps each one in a Music. The capability and sync-method properties
 * return fixed values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Manage music for BlackBerry 10 devices.
	/// </summary>
	internal class MusicManager : ReadSync, IMusicManager
	{
		BlackBerry10Device device;
		MusicList musicList;
        Playlists playlists;
        /// <summary>
        /// Extensions are stored in lower case with a leading dot, which is the form OnLoad
        /// compares against.
        /// </summary>
        List<string> supportExtensionList;
		
		public MusicManager(BlackBerry10Device device)
		{
			this.device = device;
			this.musicList = new MusicList(this);
            this.playlists = new Playlists(this);
            this.supportExtensionList = new List<string>(new string[] { ".mp3", ".aac", ".ac3", 
               ".ape", ".aif", ".aiff", ".amr", ".au", ".flac",
               ".m4a", ".mka", ".mpa", ".mp2", ".ogg", ".wav", ".wma", ".3g2", ".m4r", ".cue" });
		}
		
		public BlackBerry10Device Device {
			get {
				return this.device;
			}
		}

        #region IMobileSync 成员

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion
		
		#region IMobileDatabase Members

		public ZALRELIN.Device.IPlaylists Playlists {
			get {
				return this.playlists;
			}
		}

		#endregion

        #region IMusicManager 成员

        public IAudioList Musics
        {
            get { return this.musicList; }
        }

        public IAudioCategoryList Artists
        {
            get { return null; }
        }

        public IAudioCategoryList Albums
        {
            get { return null; }
        }

        public IAudioCategoryList Genres
        {
            get { return null; }
        }
		
        #endregion

        #region IMobileFileMediaManager 成员

        /// <summary>
        /// ToArray builds a new array on each read, so callers cannot change the stored list
        /// through it.
        /// </summary>
        public string[] SupportFileExtensions
        {
            get { return this.supportExtensionList.ToArray(); }
        }

        public IEncodeParams EncodeParams
        {
            // Rebuilt on every read from the device's reported screen size.
            get { return Conversion.EPEncodeParams.Build(this.device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.AllVersion); }
        }

        #endregion

        #region IMediaCapacitability 成员

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Save | MediaCapacitability.SaveObject | MediaCapacitability.Delete; }
        }

        #endregion

		#region IAsyncTask Members

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Both collections are emptied first, so a repeated load replaces the items instead of
            // appending to them.
            this.playlists.Clear();
            this.musicList.Clear();

            List<string> mediaFileList = this.device.MVPHelper.GetMusics(true);
            // The id is the position in the full device listing, not in the filtered list, so
            // skipped files leave gaps. For "a.mp3", "b.txt" and "c.FLAC" the ids are 0 and 2.
            for (int i = 0; i < mediaFileList.Count; ++i)
            {
                // ToLower makes the check case-insensitive, so ".MP3" matches, and a path with no
                // extension gives an empty string and is skipped. Music's constructor reads the
                // file, so a listed file that is missing throws here.
                if (this.supportExtensionList.Contains(Path.GetExtension(mediaFileList[i]).ToLower()))
                {
                    Music media = new Music(mediaFileList[i], i);
                    this.musicList.Add(media);
                }
            }

            return true;
        }

        #endregion

		#region IMobileSyncObject<Music,IList<Music>> Members

		public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read; }
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			throw new NotImplementedException();
		}

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
		
		#endregion
	}
}
