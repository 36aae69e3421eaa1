/*
 * Keeps the video manager's folders and hands out increasing ids to the folders it creates.
 * Lookups by title, path and category return the first match or null.
 */
using System;
using System.Collections.Generic;


namespace ZALRELIN.Device.iCloudBackup
{
    class VideoFolderList : DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
    {
        private VideoManager owner;
        /// <summary>
        /// Last id handed out by Add; no code resets it, so ids keep rising after Clear.
        /// </summary>
        private long maxId = 0;
        public VideoFolderList(VideoManager owner)
        {
            this.owner = owner;
        }

        #region IVideoFolderList 成员

        public IVideoFolder Add(string title, MediaFolderCategory category)
        {
            // The pre-increment means the first folder gets id 1, the next 2, and so on.
            VideoFolder folder = new VideoFolder(owner, ++maxId, category);
            folder.Title = title;
            this.Add(folder);
            return folder;
        }

        public VideoFolder FindByTitle(string title)
        {
            foreach (IVideoFolder folder in this)
            {
                // Comparison is case-insensitive under the current culture, so "Backup" and
                // "BACKUP" name the same folder; the first match in list order wins.
                if (string.Equals(folder.Title, title, StringComparison.CurrentCultureIgnoreCase))
                {
                    return folder as VideoFolder;
                }
            }
            return null;
        }

        public IVideoFolder Find(string path)
        {
            foreach (IVideoFolder folder in this)
            {
                if (string.Equals(folder.Path, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return folder;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first folder whose category equals id, or null when none does.
        /// </summary>
        public VideoFolder Find(MediaFolderCategory id)
        {
            foreach (VideoFolder folder in this)
            {
                if (folder.Category == id)
                {
                    return folder;
                }
            }
            return null;
        }
        public IVideoFolder CameraFolder
        {
            get { return null; }
        }

        #endregion

        #region IVideoFolderList 成员

        /// <summary>
        /// These explicit interface members forward to the base list operations.
        /// </summary>
        void IVideoFolderList.Clear()
        {
            this.Clear();
        }

        bool IVideoFolderList.Remove(IVideoFolder value)
        {
            return this.Remove(value);
        }

        void IVideoFolderList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IVideoFolder IVideoFolderList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
}
