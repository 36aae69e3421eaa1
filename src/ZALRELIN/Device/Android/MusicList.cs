/*
 * Provides the collections that MusicManager exposes for songs and their categories. MusicList
 * holds Music items: its Add overloads create local songs with id 0 at a device path, and its Find
 * overloads search linearly by id or path. The explicit IAudioList members forward to the
 * DataItemList base. MusicCategoryList wraps a plain List of MusicCategory for albums, artists and
 * genres, and MusicCategory stores an id and a title, leaving the title null for the device's
 * "<unknown>" placeholder.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Android
{
    class MusicList : DataItemList<Music, IAudio>, IAudioList
    {
        MusicManager owner;
        internal MusicList(MusicManager owner)
        {
            this.owner = owner;
        }

        public IAudio Add(string fileName)
        {
            // Places the file in the device's music directory when it is given as a bare name.
            return this.Add(fileName, MediaCategoryType.Music);
        }

        public IAudio Add(string destFileName, MediaCategoryType category)
        {
            string destPath = destFileName;
            string musicDirectory = this.owner.Device.StorageInfos.ANDROID_DIRECTORY_MUSIC;
            // Only a name with no directory part is prefixed: "song.mp3" becomes the music
            // directory plus "song.mp3", while "sub/song.mp3" is kept as given. In both cases the
            // title is "song".
            if (string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(destFileName)))
            {
                destPath = AndroidUtils.PathCombile(musicDirectory, destFileName);
            }
            string title = System.IO.Path.GetFileNameWithoutExtension(destFileName);
            // Both timestamps are set to the local current time, and the item is created with the
            // NewCreated flag, which MusicManager uses to keep it across reloads until the device
            // reports the same path.
            Music music = new Music(owner, 0, title, destPath, DateTime.Now, DateTime.Now);
            Add(music);
            return music;
        }

        public IAudio Find(object id)
        {
            foreach (Music music in this)
            {
                // music.Id is an int, so Equals matches only a boxed int of equal value; a long 5
                // or the string "5" never matches.
                if (music.Id.Equals(id)) return music;
            }
            return null;
        }


        public IAudio Find(string path)
        {
            foreach (Music music in this)
            {
                // Compares paths case-insensitively and returns the first match.
                if (string.Compare(music.Path, path, true) == 0)
                    return music;
            }
            return null;
        }

        #region IAudioList members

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

        /// <summary>
        /// Same as the single-argument Add, but a bare name is placed under the caller's directory
        /// instead of the music directory.
        /// </summary>
        public IAudio Add(string sMusicPath, string destFileName)
        {
            string destPath = destFileName;
            if (string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(destFileName)))
            {
                destPath = AndroidUtils.PathCombile(sMusicPath, destFileName);
            }
            string title = System.IO.Path.GetFileNameWithoutExtension(destFileName);
            Music music = new Music(owner, 0, title, destPath, DateTime.Now, DateTime.Now);
            Add(music);
            return music;
        }

        IAudio IAudioList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }

    class MusicCategoryList : IAudioCategoryList
    {
        List<MusicCategory> list;

        public MusicCategoryList()
        {
            list = new List<MusicCategory>();
        }

        /// <summary>
        /// Returns the index the category will occupy, which is the count before appending;
        /// duplicates are not checked here.
        /// </summary>
        public int Add(MusicCategory value)
        {
            int ret = list.Count;
            list.Add(value);
            return ret;
        }

        public void Clear()
        {
            list.Clear();
        }

        IAudioCategory IAudioCategoryList.Find(string title)
        {
            return Find(title);
        }

        /// <summary>
        /// The title comparison is exact and case-sensitive, and categories created from
        /// "&lt;unknown&gt;" have a null title, so Find(null) returns the first such entry.
        /// </summary>
        public MusicCategory Find(string title)
        {
            foreach (MusicCategory cat in this)
            {
                if (cat.Title == title) { return cat; }
            }
            return null;
        }

        /// <summary>
        /// The argument is cast to MusicCategory, so passing another IAudioCategory implementation
        /// throws InvalidCastException; Remove behaves the same way.
        /// </summary>
        public bool Contains(IAudioCategory value)
        {
            return list.Contains((MusicCategory)value);
        }

        public void Remove(IAudioCategory value)
        {

            bool flag = list.Remove((MusicCategory)value);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public IAudioCategory this[int index]
        {
            get { return this.list[index]; }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)this.list).CopyTo(array, index);
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)list).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)list).SyncRoot; }
        }

        #region IEnumerable 成员

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion
    }

    class MusicCategory : IAudioCategory
    {
        int id;
        string title;


        public const string UnknownCategory = "<unknown>";

        /// <summary>
        /// A title equal to "&lt;unknown&gt;" is not stored, leaving Title null.
        /// </summary>
        public MusicCategory(int id, string title)
        {
            this.id = id;
            if (title != UnknownCategory)
            {
                this.title = title;
            }
        }

        #region IAudioCategory members

        public long Id
        {
            get { return id; }
        }

        public string Title
        {
            get { return title; }
        }

        #endregion
    }
}
