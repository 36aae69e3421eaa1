/*
 * Holds the manager's tracks and creates new ones. Add places a bare file name under the card's
 * Music folder, gives it the next free id and appends it. Lookup by id or path comes from
 * ObjectKeyMediaList, and the IAudioList members forward to the list's own members.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.Backup
{
    class MusicList : ObjectKeyMediaList<Music, IAudio>, IAudioList
    {
        internal MusicList(MusicManager owner)
        {
            this.owner = owner;
        }
        MusicManager owner;
        const string musicFolder = "Music";

        #region IAudioList 成员

        public IAudio Add(string destFileName)
        {
            // Callers that give no category get Realtime.
            return this.Add(destFileName, MediaCategoryType.Realtime);
        }

        /// <summary>
        /// Ids start at 1 and count up for each Add on this list, continuing after the highest id
        /// already in the list, so loaded tracks advance the counter.
        /// </summary>
        private long maxId;
        public IAudio Add(string destFileName, MediaCategoryType category)
        {
            string destPath = destFileName;
            // A name with no directory part, such as "a.mp3", is combined with the card root and
            // "Music"; a name that includes a folder is used as given.
            if (string.IsNullOrEmpty(Path.GetDirectoryName(destFileName)))
            {
                destPath = Util.PathCombile(this.owner.Device.StorageInfos.Card.RootPath,
                    Util.PathCombile(musicFolder, destFileName));
            }
            foreach (Music existing in this)
            {
                if (existing.Id is long && (long)existing.Id > maxId)
                {
                    maxId = (long)existing.Id;
                }
            }
            // Example: ids 3 and 7 in the list raise maxId to 7, so the new track gets 8. Because
            // maxId is kept, the next Add gives 9 even if track 8 was removed.
            Music music = new Music(owner, maxId += 1, destPath, category);

            this.Add(music);
            return music;
        }
        IAudio IAudioList.Find(string path)
        {
            return this.Find(path);
        }
        IAudio IAudioList.Find(object id)
        {
            return base.Find(id);
        }

        bool IAudioList.Contains(IAudio value)
        {
            return this.Contains(value);
        }

        void IAudioList.Clear()
        {
            this.Clear();
        }

        bool IAudioList.Remove(IAudio value)
        {
            return this.Remove(value);
        }

        void IAudioList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IAudio IAudioList.this[int index]
        {
            get
            {
                return this[index];
            }
        }

        #endregion
    }
}
