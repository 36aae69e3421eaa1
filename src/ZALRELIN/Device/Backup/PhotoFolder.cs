/*
 * A photo folder on the device that owns a PhotoList of its photos. It is built from a saved
 * PhotoFolderRecord or created for a path with a new id. Accepting changes on the folder also
 * accepts them on its photo list, and file access goes through the owning PhotoManager's device.
 * The storage medium is worked out once, in the constructor, from the path.
 */
using ZALRELIN.Device.Backup.Serialization;
using System.Drawing;

namespace ZALRELIN.Device.Backup
{
    class PhotoFolder : MediaFolder<PhotoFolderRecord>, IPhotoFolder
    {
        public PhotoFolder(PhotoManager owner, long id, string path, MediaFolderCategory category)
            : base(path, category)
        {
            this.owner = owner;
            this.list = new PhotoList(this);
            // The id is kept on Record, which is what Id returns.
            this.Record.Id = id;
            this.storeMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }
        public PhotoFolder(PhotoManager owner, PhotoFolderRecord record)
        {
            this.owner = owner;
            this.list = new PhotoList(this);
            this.Record = record;
            this.storeMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }

        public override void AcceptChanges()
        {
 	        base.AcceptChanges();
            // Cascades so that the folder and the photos in its list are accepted in one call.
            this.list.AcceptChanges();
        }

        private PhotoManager owner;
        public PhotoManager Owner
        {
            get
            {
                return owner;
            }
        }

        protected override FileManager FileManager
        {
            get
            {
                return owner.Device.FileManager;
            }
        }

        #region IPhotoFolder 成员

        IPhotoList IPhotoFolder.Items
        {
            get 
            {
                return this.list;
            }
        }

        private PhotoList list;

        public PhotoList Items
        {
            get
            {
                return this.list;
            }
        }

        public object Id
        {
            get 
            {
                return this.Record.Id;
            }
        }

        /// <summary>
        /// Declared with new, so it replaces the base method only for calls made through
        /// PhotoFolder or an interface mapped to it. A call through a
        /// MediaFolder&lt;PhotoFolderRecord&gt; reference still reaches the base method.
        /// </summary>
        public new IAsyncTask GetThumbnail(System.IO.Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            // 手机上没有文件夹的图标
            return new DummyAsyncTask(false, completed, userState);
        }
        #endregion

        /// <summary>
        /// Set only in the constructors.
        /// </summary>
        StoreMedium storeMedium;
        internal StoreMedium StoreMedium
        {
            get
            {
                return storeMedium;
            }
        }        
        #region IMediaFolder 成员

        string IMediaFolder.Path
        {
            get { return this.Path; }
        }

        #endregion

        #region IBaseFolder 成员

        string IBaseFolder.Title
        {
            get
            {
                return this.Title;
            }
            set
            {
                this.Title = value;
            }
        }

        MediaFolderCategory IBaseFolder.Category
        {
            get { return this.Category; }
        }

        MediaAttributes IBaseFolder.Attributes
        {
            get { return this.Attributes; }
        }

        #endregion

        #region IMobileItemSync 成员

        /// <summary>
        /// The per-item save passes the callback and userState to the inherited Save.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
        {
            return this.Save(callback, userState);
        }

        #endregion
    }
}
