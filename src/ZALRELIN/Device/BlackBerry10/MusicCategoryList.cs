/*
 * Keeps MusicCategory objects, each an id and title fixed at construction, in a List. It exposes
 * them through IAudioCategoryList, with indexing, removal and enumeration forwarded to that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device.BlackBerry10
{
    class MusicCategoryList : IAudioCategoryList
    {
        List<MusicCategory> list;

        public MusicCategoryList()
        {
            this.list = new List<MusicCategory>();
        }

        #region IPlaylist 成员

        /// <summary>
        /// Returns the index the item lands at, read before adding; with two items already present
        /// it returns 2. Duplicates and null are accepted, as List allows.
        /// </summary>
        public int Add(MusicCategory value)
        {
            int index = list.Count;
            list.Add(value);
            return index;
        }

        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// The explicit cast makes any IAudioCategory that is not a MusicCategory throw
        /// InvalidCastException, while null passes the cast. Contains casts the same way.
        /// </summary>
        public void Remove(IAudioCategory value)
        {
            list.Remove((MusicCategory)value);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public IAudioCategory this[int index]
        {
            get
            {
                return list[index];
            }
        }

        /// <summary>
        /// Goes through the non-generic ICollection so CopyTo can fill an arbitrary Array; the
        /// array's element type must accept MusicCategory.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)list).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public bool Contains(IAudioCategory value)
        {
            return list.Contains((MusicCategory)value);
        }

        public int Count
        {
            get 
            {
                return list.Count;
            }
        }

        public bool IsSynchronized
        {
            get 
            {
                return ((ICollection)list).IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return ((ICollection)list).SyncRoot;
            }
        }

        #endregion

        #region IAudioCategoryList 成员

        public IAudioCategory Find(string title)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Pairs an int id with a title; neither can change after construction.
    /// </summary>
    internal class MusicCategory : IAudioCategory
    {
        int id;
        string title;

        public MusicCategory(int id, string title)
        {
            this.id = id;
            this.title = title;
        }

        #region IAudioCategory 成员

        public string Title
        {
            get
            {
                return title;
            }
        }

        public int Id
        {
            get
            {
                return id;
            }
        }

        #endregion

        #region ILongIdKeyDataItem 成员

        long ILongIdKeyDataItem.Id
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        #endregion
    }
}
