/*
 * Holds the change-tracked list of entries for one Playlist. Any insert, remove or change in the
 * list marks the owning playlist as modified. ToNode collects the changed entries into nodes for
 * the playlist's save request. The IPlaylistItems members are explicit wrappers over the base
 * list, plus lookup and removal by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class PlaylistItems : DataItemList<PlaylistItem, IPlaylistItem>, IPlaylistItems
    {
        Playlist owner;

        public PlaylistItems(Playlist owner)
        {
            this.owner = owner;
        }

        public PlaylistItems(Playlist owner, PlaylistItemNode[] nodes)
        {
            this.owner = owner;

            // A null array gives an empty list. Each loaded item is added and then accepted, so
            // entries read from the device are not reported as new.
            if (nodes != null)
            {
                foreach (PlaylistItemNode node in nodes)
                {
                    PlaylistItem item = new PlaylistItem(node);
                    this.ListAdd(item);
                    item.AcceptChanges();
                }
            }
        }

        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);

            switch (e.Action)
            {
                case DataItemAction.Insert:
                case DataItemAction.Remove:
                case DataItemAction.Change:
                    {
                        // Only a clean playlist is promoted to modified. A playlist still in Added
                        // state keeps that state and is saved as an add.
                        if (this.owner.ItemState == DataItemState.Clean)
                        {
                            this.owner.SetModified();
                        }
                        break;
                    }
            }
        }

        public PlaylistItemNode[] ToNode(DataItemState state)
        {
            List<PlaylistItemNode> nodes = new List<PlaylistItemNode>();

            foreach (PlaylistItem item in this.GetSubChanges(state))
            {
                nodes.Add(item.Record.ToNode(item.ItemState));
            }

            return nodes.ToArray();

        }
        #region IPlaylistItems Members

        IPlaylistItem IPlaylistItems.Add(object mediaId)
        {
            // mediaId must be a boxed int; any other type throws InvalidCastException.
            PlaylistItem item = new PlaylistItem((int)mediaId);
            this.Add(item);
            return item;
        }

        public IPlaylistItem FindById(object id)
        {
            foreach (IPlaylistItem item in this)
            {
                PlaylistItem pi = (PlaylistItem)item;
                // int.Equals(object) matches only a boxed int, so a long 5 does not find an item
                // whose Id is 5.
                if (pi.Id.Equals(id))
                    return pi;
            }

            return null;
        }

        public bool RemoveById(object id)
        {
            // Searching from the end means that if ids repeat, only the last matching item is
            // removed.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                IPlaylistItem item = this[i];
                if (item.Id.Equals(id))
                {
                    this.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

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
            get { return base[index]; }
        }
        #endregion
    }
}
