/*
 * Collects the Music items that MusicManager loads and keeps a back-reference to that manager,
 * which each Music reaches through its Parent. The IAudioList members are explicit implementations
 * that forward to the DataItemList base, so calls through the interface and through the class
 * behave the same.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Description of MusicList.
    /// </summary>
    internal class MusicList : DataItemList<Music, IAudio>, IAudioList
    {
        /// <summary>
        /// Set once in the constructor and returned by the MusicManager property.
        /// </summary>
        MusicManager owner;

        public MusicList(MusicManager owner)
        {
            this.owner = owner;
        }

        public MusicManager MusicManager
        {
            get { return owner; }
        }

        #region IMobileMediaList Members

        public IAudio Add(string destFileName)
        {
            throw new NotImplementedException();
        }

        public IAudio Add(string destFileName, ZALRELIN.Device.MediaCategoryType category)
        {
            throw new NotImplementedException();
        }

        public IAudio Find(string path)
        {
            throw new NotImplementedException();
        }

        public IAudio Find(object id)
        {
            throw new NotImplementedException();
        }

        public IAudio Add(string destPath, string destFileName)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IPlayableMediaList 成员

        /// <summary>
        /// Forwarded unchanged to the base list, which decides what counts as a match.
        /// </summary>
        bool IAudioList.Contains(IAudio value)
        {
            return base.Contains(value);
        }

        void IAudioList.Clear()
        {
            base.Clear();
        }

        bool IAudioList.Remove(IAudio value)
        {
            return base.Remove(value);
        }

        void IAudioList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IAudio IAudioList.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        #endregion
    }
}
