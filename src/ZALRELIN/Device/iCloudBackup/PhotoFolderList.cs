/*
 * Lists the photo folders of an iCloud backup and finds them by category, title or path. Folders
 * are filled by PhotoManager during loading; adding through the public interface is refused.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iCloudBackup
{
    class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        private PhotoManager photoManager;

        internal PhotoFolderList(PhotoManager owner)
        {
            this.photoManager = owner;
        }
        /// <summary>
        /// Always throws NotSupportedException, whatever the path or category.
        /// </summary>
        public IPhotoFolder Add(string path, MediaFolderCategory category)
        {
            throw new NotSupportedException("IOS Folder not Support Add");
        }

        /// <summary>
        /// Returns the first folder whose category is Camera, or null when none exists.
        /// </summary>
        public PhotoFolder CameraFolder
        {
            get
            {
                foreach (PhotoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.Camera)
                        return folder;
                }
                return null;
            }
        }

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get { return CameraFolder; }
        }

        /// <summary>
        /// Returns the first Photo-category folder, or null; PhotoManager.LibraryPhotoCount treats
        /// null as a count of 0.
        /// </summary>
        public PhotoFolder LibraryFolder
        {
            get
            {
                foreach (PhotoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.Photo)
                        return folder;
                }
                return null;
            }
        }

        /// <summary>
        /// Compares titles case-insensitively under current-culture rules. PhotoManager relies on
        /// it to reuse the backup-time folder instead of adding a second one.
        /// </summary>
        public PhotoFolder FindByTitle(string title)
        {
            foreach (PhotoFolder folder in this)
            {
                if (string.Compare(folder.Title, title, true) == 0)
                    return folder;
            }
            return null;
        }

        /// <summary>
        /// Uses the same case-insensitive comparison as FindByTitle, applied to Path; returns null
        /// when nothing matches.
        /// </summary>
        public PhotoFolder Find(string path)
        {
            foreach (PhotoFolder folder in this)
            {
                if (string.Compare(folder.Path, path, true) == 0)
                    return folder;
            }
            return null;
        }

        IPhotoFolder IPhotoFolderList.Find(string path)
        {
            return this.Find(path);
        }

        #region IMediaFileList Members


        void IPhotoFolderList.Clear()
        {
            base.Clear();
        }

        bool IPhotoFolderList.Remove(IPhotoFolder value)
        {
            return base.Remove(value);
        }

        void IPhotoFolderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IPhotoFolder IPhotoFolderList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }
}
