/*
 * Holds the videos of one folder. Both Add overloads throw, so videos get in only through the base
 * list's own Add. The explicit interface members forward to the base list.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The videos of one folder; the manager fills it, adding files is not supported.
    /// </summary>
    class VideoList : DataItemList<Video, IVideo>, IVideoList
    {
        private VideoFolder folder;

        public VideoList(VideoFolder folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// Adding by file name is not supported and throws NotImplementedException, whatever the
        /// category.
        /// </summary>
        public IVideo Add(string destFileName)
        {
            throw new NotImplementedException();
        }

        public IVideo Add(string destFileName, MediaCategoryType category)
        {
            throw new NotImplementedException();
        }

        void IVideoList.Clear()
        {
            base.Clear();
        }

        bool IVideoList.Remove(IVideo value)
        {
            return base.Remove(value);
        }

        void IVideoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IVideo IVideoList.this[int index]
        {
            get { return base[index]; }
        }
    }
}
