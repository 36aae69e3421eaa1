/*
 * VideoFolder groups Video items under a VideoManager and owns one VideoList, which both
 * constructors create. Its record carries only the id; category and title live in fields on the
 * folder itself. AcceptChanges cascades from the folder to its list, so a single call covers the
 * folder and its videos.
 */
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.BlackBerry10
{
	internal class VideoFolder : DataItem<VideoFolder.VideoFolderRecord>, IVideoFolder
	{
		#region VideoFolderRecord Class
		/// <summary>
		/// Stores only the id; category and title are kept outside the record.
		/// </summary>
		internal class VideoFolderRecord : DataRecord
		{
			private long id;

			public VideoFolderRecord()
			{
			}

			public long Id
			{
				get { return this.id; }
				set { this.id = value; }
			}
		}
		#endregion // VideoFolderRecord

		#region Constructor and Fields
		private VideoManager owner;
        private VideoList list;
        private MediaFolderCategory category;
        private string title;

		public VideoFolder(VideoManager owner, long id, MediaFolderCategory category)
		{
			this.owner = owner;
			this.list = new VideoList(this);

			this.Record.Id = id;
			this.Category = category;
		}

		/// <summary>
		/// Only the record is taken over here, so Category stays at the default MediaFolderCategory
		/// value and Title stays null until they are assigned.
		/// </summary>
		public VideoFolder(VideoManager owner, VideoFolderRecord record)
		{
			this.owner = owner;
			this.list = new VideoList(this);

			this.Record = record;
		}

		/// <summary>
		/// The base record is accepted first, then the same call is forwarded to every video in the
		/// list.
		/// </summary>
		public override void AcceptChanges()
		{
			base.AcceptChanges();
			this.list.AcceptChanges();
		}

        public VideoManager Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Returns the same list object as Items, typed as IVideoList for interface callers.
        /// </summary>
        IVideoList IVideoFolder.Items
        {
            get { return this.list; }
        }

        public VideoList Items
        {
            get { return this.list; }
        }

		#endregion

		#region IObjectIdKeyDataItem Members

		/// <summary>
		/// Boxes the record's long id as object.
		/// </summary>
		public object Id
		{
			get { return this.Record.Id; }
		}

		#endregion

		#region IMediaFolder Members

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public MediaFolderCategory Category
        {
            get
            {
                return this.category;
            }
            set
            {
                this.category = value;
            }
        }

        /// <summary>
        /// Because this is null, VideoFolderList.Find(string) matches this folder only when it is
        /// asked for a null path.
        /// </summary>
        public string Path
        {
            get { return null; }
        }

        public MediaAttributes Attributes
        {
            get { throw new System.NotImplementedException(); }
        }

		#endregion

		#region IMobileSyncWriteable Members

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new System.NotImplementedException();
        }

		#endregion

		public string Title
		{
			get { return this.title; }
			set { this.title = value; }
		}
	}
}
