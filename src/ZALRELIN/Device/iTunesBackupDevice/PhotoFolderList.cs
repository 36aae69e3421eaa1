/*
 * Holds the photo folders of one PhotoManager and looks them up by category or by path, serving
 * both the typed members and the IPhotoFolderList forms. Each lookup is a linear scan in list
 * order that returns the first match, or null. Adding a folder is refused with
 * NotSupportedException, while removing and clearing go to the base list.
 */
using System;
using System.Diagnostics.Contracts;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        private PhotoManager photoManager;
        
        internal PhotoFolderList(PhotoManager owner)
        {
            this.photoManager = owner;
        }

        public IPhotoFolder Add(string path, MediaFolderCategory category)
        {
            throw new NotSupportedException("IOS Folder not Support Add");
        }

        /// <summary>
        /// Returns the first folder with the Camera category, or null when there is none.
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
            get
            {
                return CameraFolder;
            }
        }

        /// <summary>
        /// Returns the first folder with the Library category, or null when there is none.
        /// </summary>
        public PhotoFolder LibraryFolder
        {
            get
            {
                foreach (PhotoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.Library)
                        return folder;
                }

                return null;
            }
        }

        /// <summary>
        /// Matches Path without regard to case. Since Path is the folder id as text, "5" finds the
        /// folder whose id is 5.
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
            return Find(path);
        }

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
    }
}
