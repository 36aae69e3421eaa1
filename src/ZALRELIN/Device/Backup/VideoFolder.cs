/*
 * Represents one folder of a VideoManager together with the videos in it, backed by a
 * VideoFolderRecord. Both constructors create the video list and work out the storage medium from
 * the folder path with Util.GetStoreMedium, so the device's storage infos must already exist.
 * AcceptChanges covers the folder and then its list. The interface members forward to the
 * MediaFolder base, and GetThumbnail returns a DummyAsyncTask.
 */
using System;
using System.IO;
using System.Drawing;
using ZALRELIN.Device.Backup.Serialization;
using System.ComponentModel;

namespace ZALRELIN.Device.Backup
{
    internal class VideoFolder : MediaFolder<VideoFolderRecord>, IVideoFolder
    {
        private VideoManager owner;
        private VideoList list;
        private StoreMedium storeMedium;

        public VideoFolder(VideoManager owner, long id, String path, MediaFolderCategory category)
            : base(path, category)
        {
            this.owner = owner;
            this.list = new VideoList(this);
            Record.Id = id;
            // The medium is fixed at construction and is not updated if the path changes later.
            // For example, a path starting with "Card" gives Card.
            storeMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }

        public VideoFolder(VideoManager owner, VideoFolderRecord record)
        {
            this.owner = owner;
            this.list = new VideoList(this);
            Record = record;
            storeMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }

        /// <summary>
        /// The folder is accepted first, then its video list.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();
            this.list.AcceptChanges();
        }

        public VideoManager Owner
        {
            get { return this.owner; }
        }

        #region IVideoFolder Members

        protected override FileManager FileManager
        {
            get { return this.owner.Device.FileManager; }
        }

        IVideoList IVideoFolder.Items
        {
            get { return this.list; }
        }

        public VideoList Items
        {
            get { return list; }
        }

        /// <summary>
        /// The id is returned boxed as object, and VideoFolderList checks that it is a long before
        /// comparing ids.
        /// </summary>
        public object Id
        {
            get { return Record.Id; }
        }
        #endregion

        internal StoreMedium StoreMedium
        {
            get { return this.storeMedium; }
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        /// <summary>
        /// This and the other explicit interface members forward to the MediaFolder base or to this
        /// folder's own Save.
        /// </summary>
        string IMediaFolder.Path
        {
            get { return Path; }
        }

        string IBaseFolder.Title
        {
            get
            {
                return Title;
            }
            set
            {
                Title = value;
            }
        }

        MediaFolderCategory IBaseFolder.Category
        {
            get { return Category; }
        }

        MediaAttributes IBaseFolder.Attributes
        {
			get { return Attributes; }
        }

        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
        {
            return Save(callback, userState);
        }
    }
}
