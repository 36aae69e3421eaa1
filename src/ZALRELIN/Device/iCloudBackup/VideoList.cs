/*
 * Holds the videos of one folder and is tied to that folder at construction. The interface members
 * for clearing, removing and indexing forward to the base list and expose items as IVideo.
 */
using System;
using System.Collections.Generic;
using Syromex.iTunes;
using ZALRELIN.Device.IOS;
using ZALRELIN.Conversion;

namespace ZALRELIN.Device.iCloudBackup
{
    class VideoList : DataItemList<Video, IVideo>, IVideoList
    {
        /// <summary>
        /// The owning folder passed in at construction.
        /// </summary>
        private VideoFolder folder;        

        public VideoList(VideoFolder folder)
        {
            this.folder = folder;
        }

        #region IVideoList 成员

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

        #endregion        
    }
}
