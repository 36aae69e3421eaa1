/*
 * Holds the PlaylistItem entries of one Playlist. Items are added by media id and looked up or
 * removed by their own item id. The other IPlaylistItems members forward to the DataItemList base.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    /// <summary>
    /// Description of PlaylistItems.
    /// </summary>
    internal class PlaylistItems : DataItemList<PlaylistItem, IPlaylistItem>, IPlaylistItems
    {
        Playlist owner;

        public PlaylistItems(Playlist owner)
        {
            this.owner = owner;
        }

        #region IPlaylistVideo 成员

        IPlaylistItem IPlaylistItems.Add(object mediaId)
        {
            // The id must be a boxed int; a long or a string throws InvalidCastException.
            PlaylistItem item = new PlaylistItem((int)mediaId);
            this.Add(item);
            return item;
        }

        public IPlaylistItem FindById(object id)
        {
            foreach (PlaylistItem music in this)
            {
                // Int32.Equals(object) is true only for a boxed int of equal value, so 5L never
                // matches an item whose id is 5.
                if (music.Id.Equals(id))
                {
                    return music;
                }
            }

            return null;
        }

        public bool RemoveById(object id)
        {
            // Scans from the end and removes only the first match found there, which is the last
            // matching item by position, then stops.
            for (int i = this.Count - 1; i >= 0; --i)
            {
                IPlaylistItem item = this[i];
                if (((IObjectIdKeyDataItem)item).Id.Equals(id))
                {
                    this.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region IPlaylistVideoEditor 成员

        bool IPlaylistItems.Contains(IPlaylistItem value)
        {
            return base.Contains(value);
        }

        void IPlaylistItems.Clear()
        {
            base.Clear();
        }

        bool IPlaylistItems.Remove(IPlaylistItem value)
        {
            return base.Remove(value);
        }

        void IPlaylistItems.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IPlaylistItem IPlaylistItems.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        #endregion
    }
}
