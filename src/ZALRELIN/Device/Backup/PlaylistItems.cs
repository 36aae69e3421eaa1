/*
 * Lists a playlist's entries and keeps the owning playlist's change state in step with the list.
 * When an item is inserted or removed, or the list is cleared, a playlist in the Saved state is
 * marked modified. A later save then writes the new item set through Playlist.Record. The
 * interface Add creates an item that takes the next shared id, and FindById and RemoveById match
 * items by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALRELIN.Device.Backup
{
   internal class PlaylistItems : DataItemList<PlaylistItem, IPlaylistItem>, IPlaylistItems
   {
      private Playlist owner;

      public PlaylistItems(Playlist owner)
      {
         this.owner = owner;
      }

      protected override void OnItemChanged(DataItemChangeEventArgs e)
      {
         // The base handler runs first; only after that is the owning playlist's state adjusted.
         base.OnItemChanged(e);
         switch (e.Action)
         {
            case DataItemAction.Insert:
            case DataItemAction.Remove:
            case DataItemAction.Clear:
               // Only a Saved playlist is switched to modified. A playlist in any other state
               // keeps that state.
               if (this.owner.ItemState == DataItemState.Saved)
                  this.owner.SetModified();
               break;
         }
      }

      #region IPlaylistItems

      IPlaylistItem IPlaylistItems.Add(object mediaId)
      {
         // mediaId must be a boxed long. An int key throws InvalidCastException when unboxed.
         var item = new PlaylistItem(owner, (long)mediaId);
         base.Add(item);

         return item;
      }

      public IPlaylistItem FindById(object id)
      {
         foreach (PlaylistItem item in this)
         {
            // item.Id is an int here, so Equals matches only a boxed int. A long key with the same
            // number finds nothing.
            if (item.Id.Equals(id))
            {
               return item;
            }
         }
         return null;
      }

      public bool RemoveById(object id)
      {
         // Scans backward and removes only the last entry whose id matches, then returns true.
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

      #region IPlaylistItems

      bool IPlaylistItems.Contains(IPlaylistItem value)
      {
         return this.Contains(value);
      }

      void IPlaylistItems.Clear()
      {
         this.Clear();
      }

      bool IPlaylistItems.Remove(IPlaylistItem value)
      {
         return this.Remove(value);
      }

      void IPlaylistItems.RemoveAt(int index)
      {
         this.RemoveAt(index);
      }

      IPlaylistItem IPlaylistItems.this[int index]
      {
         get { return this[index]; }
      }

      #endregion

      #endregion
   }
}
