/*
 * Keeps a count and a byte size for each kind of backup data, one StatItem per category, together
 * with a sync state and a sync version. A StatItem starts dirty when created empty and clean when
 * created with known values; its Reset zeros both values and marks it dirty again.
 * Statistics.Reset raises the version, sets the state to None and resets all eleven categories.
 * Load returns a DummyAsyncTask.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
	internal class StatItem : IStatItem
	{
		private Int64 size;
		private Int32 count;
		/// <summary>
		/// True after the parameterless constructor or Reset, and false after the counted
		/// constructor. Beyond those, only a caller using the setter changes it.
		/// </summary>
		private Boolean isDirtied;

		public StatItem()
		{
			this.isDirtied = true;
		}

		public StatItem(Int32 count, Int64 size)
		{
			this.count = count;
			this.size = size;
			this.isDirtied = false;
		}

		public void Reset()
		{
			this.count = 0;
			this.size = 0;
			this.isDirtied = true;
		}

		#region IStatItem Members

		public Int64 Size
		{
			get { return this.size; }
			set { this.size = value; }
		}

		public Int32 Count
		{
			get { return this.count; }
			set { this.count = value; }
		}

		public Boolean IsDirtied
		{
			get { return this.isDirtied; }
			set { this.isDirtied = value; }
		}

		#endregion
	}

    internal class Statistics : IDataStatistics
    {
		private BackupDevice device;

		private SyncState syncState;
		private Int32 syncVersion;
		private StatItem contacts;
		private StatItem sms;
		private StatItem mms;
		private StatItem photos;
		private StatItem musics;
		private StatItem movies;
		private StatItem apps;
		private StatItem calllog;
		private StatItem events;
		private StatItem medias;
		private StatItem playlists;

		internal Statistics(BackupDevice device)
		{
			this.device = device;
			this.contacts = new StatItem();
			this.sms = new StatItem();
			this.mms = new StatItem();
			this.photos = new StatItem();
			this.movies = new StatItem();
			this.musics = new StatItem();
			this.apps = new StatItem();
			this.events = new StatItem();
			this.calllog = new StatItem();
			this.medias = new StatItem();
			this.playlists = new StatItem();
		}

		internal void Reset()
		{
			// SyncVersion goes up by one on each reset, from 0 to 1 the first time, and is never
			// lowered here.
			this.syncVersion++;
			this.syncState = SyncState.None;
			this.contacts.Reset();
			this.sms.Reset();
			this.mms.Reset();
			this.photos.Reset();
			this.movies.Reset();
			this.musics.Reset();
			this.apps.Reset();
			this.events.Reset();
			this.calllog.Reset();
			this.medias.Reset();
			this.playlists.Reset();

		}

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			return new DummyAsyncTask(false, callback, userState);
		}

		public SyncState SyncState
		{
			get { return this.syncState;}
		}

		public int SyncVersion
		{
			get { return this.syncVersion; }
		}

		public MobileSyncSupports SyncSupports
		{
			// Only CanLoad is reported, matching Load, which just returns a DummyAsyncTask.
			get { return MobileSyncSupports.CanLoad; }
		}

		/// <summary>
		/// Each category property hands out the stored StatItem itself. A caller setting Count or
		/// Size therefore changes these statistics, and Reset zeros those same objects.
		/// </summary>
		public IStatItem Contacts
		{
			get { return this.contacts; }
		}

		public IStatItem Sms
		{
			get { return this.sms; }
		}

		public IStatItem MMS
		{
			get { return this.mms; }
		}

		public IStatItem AppInfo
		{
			get { return this.apps; }
		}

		public IStatItem Photos
		{
			get { return this.photos; }
		}

		public IStatItem Musics
		{
			get { return this.musics; }
		}

		public IStatItem Movies
		{
			get { return this.movies; }
		}

		public IStatItem Calllog
		{
			get { return this.calllog; }
		}

		public IStatItem Events
		{
			get { return this.events; }
		}

		public IStatItem Playlists
		{
			get { return this.playlists; }
		}

		public IStatItem Medias
		{
			get { return this.medias; }
		}
	}
}
