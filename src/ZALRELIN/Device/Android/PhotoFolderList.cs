/*
 * Holds the picture folders of one PhotoManager and adds lookups by category, id and path. Add
 * normalizes a caller's path and creates a folder flagged as added by the sync plan. CameraFolder
 * returns the existing camera folder, or else creates and accepts one under the storage card's
 * DCIM/Camera. The explicit IPhotoFolderList members only forward to the base list.
 */
using System.Collections.Generic;

using System.IO;

namespace ZALRELIN.Device.Android
{
    internal class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        internal PhotoFolderList(PhotoManager owner)
        {
            this.owner = owner;
        }

        private PhotoManager owner;

        #region IPhotoFolderList Members

        public IPhotoFolder Add(string path, MediaFolderCategory category)
        {
            // 防止类似于 /./ （在 PDA 中是允许的）出现导致不能正确创建文件夹
            path = AndroidUtils.PathRepaceDirectorySeperatorChars(path);

            PhotoFolder folder = new PhotoFolder(owner, path, category, MediaAttributes.Authorization 
                | MediaAttributes.Authorized | MediaAttributes.Extendible | MediaAttributes.Removable | MediaAttributes.CanRenamed | MediaAttributes.NewAdded);
            // Uses the list's own Add, unlike CameraFolder's ListAdd, so the new folder goes in
            // through the base list's Add path.
            this.Add(folder);
            
            return folder;
        }

        public PhotoFolder CameraFolder
        {
            get 
            {
                // Returns the first folder with the MyCamera category. The linear scan means the
                // first match wins if several exist.
                foreach (PhotoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.MyCamera)
                        return folder;
                }
                PhotoFolder cameraFolder = new PhotoFolder(owner,
                    AndroidUtils.PathCombile(owner.Device.StorageInfos.Card.RootPath, "DCIM/Camera"),
                    MediaFolderCategory.MyCamera,
                    MediaAttributes.Authorized | MediaAttributes.Authorization | MediaAttributes.Extendible);
                // The fallback camera folder is added with ListAdd and then accepted, so it joins
                // the list as an accepted item. It has no Removable or CanRenamed flag.
                ListAdd(cameraFolder);
                cameraFolder.AcceptChanges();
                return cameraFolder;
            }
        }

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get { return this.CameraFolder; }
        }

        #endregion

        /// <summary>
        /// The parameter is a category despite its name. Returns the first folder in that category,
        /// or null.
        /// </summary>
        public PhotoFolder Find(MediaFolderCategory id)
        {
            foreach (PhotoFolder folder in this)
            {
                if (folder.Category == id)
                    return folder;
            }
            return null;
        }

        /// <summary>
        /// Matches on the current Id, so folders that are still unsaved all share Id 0 and the
        /// first of them is returned for 0.
        /// </summary>
        public PhotoFolder Find(int id)
        {
            foreach (PhotoFolder folder in this)
            {
                if (folder.Id == id)
                    return folder;
            }
            return null;
        }

        public PhotoFolder Find(string path)
        {
            foreach (PhotoFolder folder in this)
            {
                // Compares paths ignoring case. For example, "/DCIM/Camera" matches
                // "/dcim/camera". Returns null when nothing matches.
                if (string.Compare(folder.Path, path, true) == 0)
                    return folder;
            }
            return null;
        }

        #region IPhotoFolderList Members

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

        #endregion
    }
}
