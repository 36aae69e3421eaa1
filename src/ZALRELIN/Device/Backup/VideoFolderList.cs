/*
 * Holds the video folders of a VideoManager. Find looks a folder up either by path, ignoring case,
 * or by category. CameraFolder returns the first User folder, creating one at the DCIM path under
 * the Card root when none exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Folders get ids from a counter starting at 1. It is raised past the ids of folders loaded
    /// from the file before a new id is taken.
    /// </summary>
    internal class VideoFolderList : DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
    {
        private VideoManager owner;
        private long maxId = 0;

        public VideoFolderList(VideoManager owner)
        {
            this.owner = owner;
        }

        public IVideoFolder Add(String path, MediaFolderCategory category)
        {
          
            // Backslashes become '/', so "Card\Movies" is stored as "Card/Movies", matching paths
            // built with Util.PathCombile.
            path = Util.PathRepaceDirectorySeperatorChars(path);
            foreach (VideoFolder existing in this)
            {
                // Folders with ids 1 and 4 and maxId 0 lead to maxId 4 and a new id of 5. Ids that
                // are not long are skipped.
                if (existing.Id is long && (long)existing.Id > maxId)
                    maxId = (long)existing.Id;
            }
            VideoFolder Folder = new VideoFolder(owner, ++maxId, path, category);
            Add(Folder);
            return Folder;
        }

        public IVideoFolder Find(String path)
        {
            foreach (IVideoFolder Folder in this)
            {
                // Case is ignored, so "card/dcim" finds "Card/DCIM". The search path does not get
                // the backslash replacement that Add applies.
                if (String.Equals(Folder.Path, path, StringComparison.CurrentCultureIgnoreCase))
                    return Folder;
            }
            return null;
        }

        public VideoFolder CameraFolder
        {
            get
            {
                foreach (VideoFolder Folder in this)
                {
                    if (Folder.Category == MediaFolderCategory.User)
                        return Folder;
                    // The id scan shares this loop. The loop ends early only by returning an
                    // existing folder, so a new DCIM folder is always numbered after every id has
                    // been seen.
                    if (Folder.Id is long && (long)Folder.Id > maxId)
                        maxId = (long)Folder.Id;
                }

                VideoFolder dcim = new VideoFolder(owner, ++maxId,
                Util.PathCombile(owner.Device.StorageInfos.Card.RootPath, 
                "DCIM"), MediaFolderCategory.User);
                // Unlike Add, the new folder goes in through ListAdd followed by AcceptChanges,
                // the same pair VideoManager.OnLoad uses for folders read from the file.
                this.ListAdd(dcim);
                dcim.AcceptChanges();
                return dcim;
            }
        }

        #region IVideoFolderList Members
        IVideoFolder IVideoFolderList.CameraFolder
        {
            get { return this.CameraFolder; }
        }
        #endregion

        /// <summary>
        /// Returns the first folder of the given category, or null when there is none.
        /// </summary>
        public VideoFolder Find(MediaFolderCategory id)
        {
            foreach (VideoFolder videoFolder in this)
            {
                if (videoFolder.Category == id)
                    return videoFolder;
            }

            return null;
        }


        void IVideoFolderList.Clear()
        {
            base.Clear();
        }

        Boolean IVideoFolderList.Remove(IVideoFolder value)
        {
            return base.Remove(value);
        }

        void IVideoFolderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IVideoFolder IVideoFolderList.this[int index]
        {
            get { return base[index]; }
        }

    }
}
