/*
 * Holds the video folders of one manager. Add creates a folder with the next id from a counter
 * local to this list. Find matches folders by path. CameraFolder picks a folder by category. The
 * explicit interface members forward to the base list.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The video folders of one manager; ids are handed out here, from 1.
    /// </summary>
    class VideoFolderList : DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
    {
        private VideoManager owner;
        /// <summary>
        /// Starts at 0, so the first folder gets id 1. Remove and Clear never lower it, so ids are
        /// not reused within one list.
        /// </summary>
        private long maxId = 0;

        public VideoFolderList(VideoManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The path is the folder on disk the videos come from.
        /// </summary>
        public IVideoFolder Add(string path, MediaFolderCategory category)
        {
            VideoFolder folder = new VideoFolder(owner, ++maxId, path, category);
            this.Add(folder);
            return folder;
        }

        public IVideoFolder Find(string path)
        {
            foreach (VideoFolder folder in this)
            {
                // The match uses the current culture and ignores case, so "c:\dcim" finds
                // "C:\DCIM". The first match wins, and null means no match.
                if (string.Equals(folder.Path, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return folder;
                }
            }
            return null;
        }

        public IVideoFolder CameraFolder
        {
            get
            {
                // When several folders have the Camera category, only the first is returned; with
                // none, the result is null.
                foreach (VideoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.Camera)
                    {
                        return folder;
                    }
                }
                return null;
            }
        }

        void IVideoFolderList.Clear()
        {
            // The interface method is explicit, so this call reaches the base list's Clear rather
            // than itself.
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
    }
}
