/*
 * Wraps the music items loaded by a MusicManager so they can be handed out as an IAudioList. The
 * interface members for membership, clear, remove and indexing forward straight to the
 * DataItemList base, so the same storage is reached through either type. MusicManager fills one
 * instance while loading, and it builds a new filtered instance each time its Musics property is
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN;
using ZALRELIN.Device.Backup;
using System.Linq;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// iTunesBackup设备浏览音乐
    /// </summary>
    internal class MusicList : DataItemList<Music,IAudio>, IAudioList
    {
        /// <summary>
        /// 初始化类<see cref="MusicList"/>的实例
        /// </summary>
        /// <param name="owner"></param>
        public MusicList(MusicManager owner)
        {
            // The owner is kept so that a filtered copy built by MusicManager.Musics still points
            // back to the manager that loaded its items.
            this.owner = owner;
        }

        private MusicManager owner;
        /// <summary>
        /// 音乐管理器
        /// </summary>
        public MusicManager MusicManager
        {
            get { return owner; }
        }

        #region IAudioList Members
        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="destFileName"></param>
        /// <returns></returns>
        public IAudio Add(string destFileName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 添加指定类别的文建
        /// </summary>
        /// <param name="destFileName"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public IAudio Add(string destFileName, MediaCategoryType category)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 以路径查找媒体对象
        /// 注：查找不到返回null
        /// </summary>
        /// <param name="path">为类型所属的设备原始路径，如：/Make.mp4</param>
        /// <returns></returns>
        public IAudio Find(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 根据表示获取相应的项，约定为所有持久化唯一标识
        /// 注：查找不到返回null
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IAudio Find(object id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="destPath"></param>
        /// <param name="destFileName"></param>
        /// <returns></returns>
        public IAudio Add(string destPath, string destFileName)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IList<IMusic> Members

        /// <summary>
        /// These explicit members hand IAudio values to the base list, which stores Music items, so
        /// callers of the interface and callers of the class work on one collection.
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

        /// <summary>
        /// Index removal follows the base list's order, which is the order OnLoad added tracks,
        /// unless the list was filtered or changed since.
        /// </summary>
        void IAudioList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary>
        /// Only a getter is given, so IAudioList callers can read an item by index but cannot
        /// replace it.
        /// </summary>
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
