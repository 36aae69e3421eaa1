/*
 * Holds the favorite folders of a photo manager and stores them, with their items, as one
 * property-list file called Favorites.list through the device's FileManager. OnLoad reads that
 * file, rebuilds each folder and item from its record, resets their change tracking and raises the
 * id counter. OnSave attaches each folder's current item records to its folder record, writes the
 * whole table, and accepts changes only if the write succeeds. Add gives each new folder the next
 * id above the highest one seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALRELIN.Device.Backup
{
   internal class FavoriteFolderList : ReadWriteSyncItemList<FavoriteFolder, IFavoriteFolder>, IFavoriteFolders
   {
      private const string FavoriteListName = "Favorites.list";

      private PhotoManager owner;

      /// <summary>
      /// The last id handed out by Add; it starts at zero on each instance and is raised to the
      /// highest loaded id by loading.
      /// </summary>
      private long maxId;

      public FavoriteFolderList(PhotoManager owner)
      {
         this.owner = owner;
      }

      public IFavoriteFolder Add(object defaultFolderId, string name)
      {
         return this.Add(defaultFolderId, FavoriteSubClass.Basic, name);
      }

      public IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name)
      {
         var folder = new FavoriteFolder(owner);
         folder.DefaultFolderId = defaultFolderId;
         folder.Title = name;
         folder.SubClass = subClass;
         // Pre-increment: with folders 1, 2 and 5 loaded, maxId is 5 and the new folder gets id 6.
         folder.Id = ++maxId;

         this.Add(folder);

         return folder;

      }

      public IFavoriteFolder Find(object id)
      {
         foreach (var folder in this)
         {
            // Id holds a boxed long, so Equals matches only a long key. An int 3 does not equal a
            // long 3, and the lookup returns null.
            if (folder.Id.Equals(id))
            {
               return folder;
            }
         }
         return null;
      }

      protected override bool OnLoad(AsyncTask task, object userState)
      {

         // If the load returns null, nothing is added and the method still reports success.
         Serialization.FavoriteContent fcon = owner.Device.FileManager.LoadPList<Serialization.FavoriteContent>(FavoriteListName);

         if (fcon != null)
         {
            foreach (var rec in fcon.Folders)
            {
               var folder = new FavoriteFolder(this.owner, rec);
               this.ListAdd(folder);
               // Change tracking is reset right after each folder is added, so loaded folders
               // start out unchanged.
               folder.AcceptChanges();
               // Raises the counter to the highest loaded id, so later calls to Add do not reuse a
               // stored id.
               maxId = Math.Max(maxId, Convert.ToInt64(folder.Id));

               foreach (var item in rec.Items)
               {
                  var photo = new FavoriteItem(folder, item);
                  folder.Items.ListAdd(photo);
                  photo.AcceptChanges();
               }
            }
         }
         return true;
      }

      protected override bool OnSave(AsyncTask task, object userState)
      {

         Serialization.FavoriteContent ftable = new Serialization.FavoriteContent();
         ftable.Folders = this.GetRecords<Serialization.FavoriteFolderRecord>();


         // Attaches each folder's current items to its record, so the saved table nests the items
         // inside their folders.
         foreach (FavoriteFolder folder in this)
         {
            Serialization.FavoriteFolderRecord record = folder.Record;
            record.Items = folder.Items.GetRecords<Serialization.FavoriteItemRecord>();
         }

         bool ret = owner.Device.FileManager.SavePList(FavoriteListName, ftable);

         // Changes are accepted only after a successful write. A failed save leaves change
         // tracking as it was.
         if (ret)
         {
            this.AcceptChanges();
         }
         return ret;
      }

      #region IFavoriteFolders

      bool IFavoriteFolders.Contains(IFavoriteFolder value)
      {
         return this.Contains(value);
      }

      void IFavoriteFolders.Clear()
      {
         this.Clear();
      }

      bool IFavoriteFolders.Remove(IFavoriteFolder value)
      {
         return this.Remove(value);
      }

      void IFavoriteFolders.RemoveAt(int index)
      {
         this.RemoveAt(index);
      }

      IFavoriteFolder IFavoriteFolders.this[int index]
      {
         get { return this[index]; }
      }

      #endregion



   }
}
