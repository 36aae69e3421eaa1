/*
 * Keeps the device's photo folders and their photos in a single "Photos.list" file through the
 * device FileManager. OnLoad, run by the inherited load task, rebuilds each folder from its
 * record, fills its PhotoList and raises maxId past the photo ids it meets. OnSave copies every
 * folder's photo records into the folder record and writes the whole set back. PhotoFolderList
 * hands out folder ids from its own counter and creates a camera folder when one is asked for and
 * none exists. Favourite folders are cleared on load but are not read from or written to the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    class PhotoManager : ReadWriteSync, IPhotoManager
    {
        const string PhotoListName = "Photos.list";

        private PhotoFolderList folders;
        private FavoriteFolderList favorites;

        /// <summary>
        /// Photo id counter, raised past the ids of photos loaded from the file. Not used by the
        /// folder list, which keeps its own counter.
        /// </summary>
        internal long maxId = 0;
        public PhotoManager(BackupDevice device)
        {
            this.device = device;
            this.folders = new PhotoFolderList(this);
            this.favorites = new FavoriteFolderList(this);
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

        #region IPhotoManager 成员

        public IPhotoFolderList Folders
        {
            get
            {
                return this.folders;
            }
        }

        public int PhotoCount
        {
            get 
            {
                int result = 0;
                foreach (IPhotoFolder item in this.folders)
                {
                    // Counted on each read by summing every folder's list, so the cost grows with
                    // the number of folders.
                    result += item.Items.Count; 
                }
                return result;
            }
        }

        public IFavoriteFolders FavoriteFolders
        {
            get
            {
                return this.favorites;
            }
        }

        private static string[] supportFileExtensions = new string[] { "*", "jpg", "jpeg", "gif", "png" };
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
                // No encoding parameters are offered for photos, unlike MusicManager.
                return null;
            }
        }

        #endregion

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            this.folders.ListClear();
            // Both lists are emptied first, so a reload replaces the earlier contents.
            this.favorites.ListClear();

            PhotoContent pcz = this.device.FileManager.LoadPList<PhotoContent>(PhotoListName);
            if (pcz != null)
            {
                foreach (PhotoFolderRecord item in pcz.Folders)
                {
                    PhotoFolder folder = new PhotoFolder(this, item);

                    this.folders.ListAdd(folder);
                    // The folder is accepted before its photos are added, so at that moment the
                    // cascade reaches an empty list; each photo is accepted on its own below.
                    folder.AcceptChanges();
                    foreach (PhotoRecord record in item.Items)
                    {

                        Photo photo = new Photo(folder, record);
                        // OnLoad does not reset maxId, so it only ever grows. Example: photo ids
                        // 4, 9 and 2 leave it at 9, and a later reload with ids up to 5 keeps 9.
                        if (record.Id > this.maxId)
                        {
                            this.maxId = record.Id;
                        }
                        folder.Items.ListAdd(photo);
                        photo.AcceptChanges();
                    }
                }
            }
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            PhotoContent pc = new PhotoContent();
            pc.Folders = this.folders.GetRecords<PhotoFolderRecord>();
            foreach (PhotoFolder folder in this.Folders)
            {
                PhotoFolderRecord folderRecord= folder.Record;
                // Each folder's photo changes are accepted before its records are taken, whether
                // or not the file write then succeeds.
                folder.Items.AcceptChanges();
                folderRecord.Items = folder.Items.GetRecords<PhotoRecord>();
            }
            bool result = this.device.FileManager.SavePList(PhotoListName, pc);
            if (result)
            {
                // Folder changes are accepted only after a successful write. On failure the method
                // returns false and the sync state is left as it was.
                this.folders.AcceptChanges();
            }
            return result;
        }

        #region IMediaCapacitability 成员

        public MediaCapacitability Capacitabilities
        {
            get
            {
                // Adds the reorder and organized capabilities to the read, write and new-file
                // capabilities that music also has.
                return MediaCapacitability.CanRead | MediaCapacitability.CanWrite | MediaCapacitability.CanNewFile
                    | MediaCapacitability.CanReorder | MediaCapacitability.Organized;
            }
        }

        #endregion

        #region IMobilePrepareSaveSync 成员

        public void MarkNeedClearAll(bool needClear)
        {
        }

        #endregion
    }

    /// <summary>
    /// Folder list with its own id counter, which starts at 1 and is raised past the ids of
    /// folders already in the list before a new id is taken.
    /// </summary>
    class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        PhotoManager owner;
        public PhotoFolderList(PhotoManager owner)
        {
            this.owner = owner;
        }
        private long maxId;
        
        public IPhotoFolder Add(string path, MediaFolderCategory category)
        {
            // Separators are normalized first, so the stored path uses one separator style.
            path = Util.PathRepaceDirectorySeperatorChars(path);
            foreach (PhotoFolder existing in this)
            {
                if (existing.Id is long && (long)existing.Id > maxId)
                {
                    maxId = (long)existing.Id;
                }
            }
            // Example: folders with ids 1 and 4 raise maxId to 4, so this folder gets 5. It is
            // added with base.Add, unlike the camera folder below.
            PhotoFolder folder = new PhotoFolder(this.owner, maxId += 1, path, category);
            base.Add(folder);
            return folder;
        }

        /// <summary>
        /// The match is case-insensitive under the current culture; the first match wins, and null
        /// is returned otherwise.
        /// </summary>
        public IPhotoFolder Find(string path)
        {
            foreach (IPhotoFolder item in this)
            {
                if (string.Equals(item.Path, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        public PhotoFolder CameraFolder
        {
            get
            {
                // Reading this property can change the list. The first PhoneCamera folder is
                // returned, and a new one is created only when none exists.
                foreach (PhotoFolder item in this)
                {
                    if (item.Category == MediaFolderCategory.PhoneCamera)
                    {
                        return item;
                    }
                    if (item.Id is long && (long)item.Id > maxId)
                    {
                        maxId = (long)item.Id;
                    }
                }
                // The fallback folder sits at "DCIM/Camera" under the card root and takes the next
                // id, for example 3 after folders 1 and 2.
                PhotoFolder result = new PhotoFolder(this.owner, maxId += 1, Util.PathCombile(
                    this.owner.Device.StorageInfos.Card.RootPath, "DCIM/Camera"), MediaFolderCategory.PhoneCamera);
                base.ListAdd(result);
                // Added with ListAdd and accepted at once, so the created folder starts with no
                // pending change.
                result.AcceptChanges();
                return result;
            }
        } 

        #region IPhotoFolderList 成员

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get
            {
                return this.CameraFolder;
            }
        }
        #endregion

        /// <summary>
        /// Returns the first folder with that category, or null.
        /// </summary>
        public PhotoFolder Find(MediaFolderCategory id)
        {
            foreach (PhotoFolder item in this)
            {
                if (item.Category == id)
                {
                    return item;
                }
            }
            return null;
        }

        void IPhotoFolderList.Clear()
        {
            this.Clear();
        }

        bool IPhotoFolderList.Remove(IPhotoFolder value)
        {
            return this.Remove(value);
        }

        void IPhotoFolderList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IPhotoFolder IPhotoFolderList.this[int index]
        {
            get
            {
                return this[index];
            }
        }
    }
}
