/*
 * Holds the photos of one PhotoFolder and creates new photo entries whose ids come from the folder
 * owner's counter. When its membership changes it marks the folder modified, and the explicit
 * IPhotoList members forward to the base list.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.Backup
{
    internal class PhotoList : ObjectKeyMediaList<Photo, IPhoto>, IPhotoList
    {
        #region Inner Field
        private PhotoFolder folder = null;
        private long maxId = 0;
        #endregion

        #region Constructor
        public PhotoList(PhotoFolder folder)
		{
            this.folder = folder;
		}
        #endregion

        #region Public Methods
        /// <summary>
        /// Both timestamps get the same local DateTime.Now, and the type defaults to JPEG.
        /// </summary>
        public IPhoto Add(string destFileName)
        {
            DateTime nowTime = DateTime.Now;
            return this.Add(destFileName, MediaType.JPEG, nowTime, nowTime);
        }

        public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            string destPath = Util.PathCombile(this.folder.Path, destFileName);
            // Pre-increments the owner's counter, so folders sharing an owner draw from one
            // sequence: a counter at 41 gives this photo 42 and is left at 42.
            Photo photo = new Photo(this.folder, ++this.folder.Owner.maxId, destPath, mediaType, createTime, modifiedTime);
            // The new photo takes its storage medium from the folder it is created in.
            photo.StoreMedium = this.folder.StoreMedium;
            this.Add(photo);
            return photo;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Only add, remove and clear mark the folder, and only while it is Original, so a folder
        /// that is already marked keeps its state.
        /// </summary>
        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);
            switch (e.Action)
            {
                default:
                    break;
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Clear:
                    if (this.folder.ItemState == DataItemState.Original)
                    {
                        this.folder.SetModified();
                    }
                    break;
            }
        }
        #endregion

        #region IPhotoList Members
        IPhoto IPhotoList.Find(object id)
        {
            return base.Find(id);
        }
        void IPhotoList.Clear()
        {
            base.Clear();
        }
        bool IPhotoList.Remove(IPhoto value)
        {
            return base.Remove(value);
        }
        void IPhotoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
        IPhoto IPhotoList.this[int index]
        {
            get
            {
                return base[index];
            }
        }
        #endregion
    }
}
