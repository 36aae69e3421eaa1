/*
 * Lists the favorite items of one folder and hands out new item ids. Add rescans the list for the
 * highest long id before incrementing, so new ids stay above items that were added through ListAdd
 * while loading without touching the counter. FindById and RemoveById compare ids with Equals, so
 * a key matches only when it is a boxed long.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALRELIN.Device.Backup
{
   internal class FavoriteItemList : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
   {
      private FavoriteFolder folder;

      /// <summary>
      /// Per-folder counter, so item ids are unique only within one folder and continue after the
      /// highest id already in the list.
      /// </summary>
      private long maxId;

      public FavoriteItemList(FavoriteFolder folder)
      {
         this.folder = folder;
      }

      public IFavoriteItem Add(object folderId, object photoId)
      {
         var item = new FavoriteItem(this.folder);
         // Example: with items 2 and 7 present and maxId at 0, the scan raises maxId to 7 and the
         // new item gets 8. maxId never drops, so an id freed by a removal is not handed out
         // again.
         foreach (var existing in this)
         {
            if (existing.Id is long && (long)existing.Id > maxId)
            {
               maxId = (long)existing.Id;
            }
         }
         item.Id = ++maxId;
         // The folder id comes from the caller and is not compared with the owning folder's id.
         item.FolderId = folderId;
         item.MediaId = photoId;
         this.Add(item);

         return item;
      }

      public IFavoriteItem FindById(object id)
      {
         foreach (var item in this)
         {
            if (item.Id.Equals(id))
            {
               return item;
            }
         }
         return null;
      }

      public bool RemoveById(object id)
      {
         // Scans backward and removes only the last match, returning at once. Earlier entries with
         // the same id stay in the list.
         for (int i = this.Count - 1; i >= 0; i--)
         {
            IFavoriteItem item = this[i];
            if (item.Id.Equals(id))
            {
               this.RemoveAt(i);
               return true;
            }
         }
         return false;
      }

      bool IFavoriteItems.Contains(IFavoriteItem value)
      {
         return this.Contains(value);
      }

      void IFavoriteItems.Clear()
      {
         this.Clear();
      }

      bool IFavoriteItems.Remove(IFavoriteItem value)
      {
         return this.Remove(value);
      }

      void IFavoriteItems.RemoveAt(int index)
      {
         this.RemoveAt(index);
      }

      IFavoriteItem IFavoriteItems.this[int index]
      {
         get { return this[index]; }
      }




   }
}
