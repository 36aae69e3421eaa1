/*
 * Wraps one serialized favorite-folder record as an editable device object, reading and writing
 * its ids, subclass and cover image through that record. It owns a FavoriteItemList with the
 * folder's items, and AcceptChanges applies to the folder and then to that list. The folder writes
 * nothing on its own save: OnSaveWork reports success, and FavoriteFolderList.OnSave stores
 * folders and their items together in one file. GetThumbnail hands back a DummyAsyncTask built
 * from the caller's callback and state.
 */
using Core = ZALRELIN.Device;

namespace ZALRELIN.Device.Backup
{
   internal class FavoriteFolder : BaseFolder<Serialization.FavoriteFolderRecord>, IFavoriteFolder
   {
      private PhotoManager owner;
      private FavoriteItemList items;

      public FavoriteFolder(PhotoManager owner)
      {
         this.owner = owner;
         this.items = new FavoriteItemList(this);
      }

      public FavoriteFolder(PhotoManager owner, Serialization.FavoriteFolderRecord record)
         : this(owner)
      {
         // A record loaded with an Unknown subclass is treated as Basic, the same default that
         // FavoriteFolderList.Add(id, name) uses.
         if (record.SubClass == FavoriteSubClass.Unknown)
         {
            record.SubClass = FavoriteSubClass.Basic;
         }

         this.Record = record;

      }

      public object DefaultFolderId
      {
         get
         {
            return this.Record.DefaultFolderId;
         }
         set
         {
            // A null id is ignored and the record keeps its previous value. Any other value must
            // be a boxed long, or the unboxing cast throws InvalidCastException.
            if( value != null )
               this.Record.DefaultFolderId = (long) value;
         }
      }

      public FavoriteSubClass SubClass
      {
         get
         {
            return this.Record.SubClass;
         }
         set
         {
            this.Record.SubClass = value;
         }
      }

      public object CoverMediaId
      {
         get
         {
            return this.Record.CoverMediaId;
         }
         set
         {
            // Null is not filtered here. Unboxing null throws NullReferenceException, and any type
            // other than a boxed long throws InvalidCastException.
            this.Record.CoverMediaId = (long) value;
         }
      }

      public FavoriteItemList Items
      {
         get
         {
            return this.items;
         }
      }

      #region IFavoriteFolder

      IFavoriteItems IFavoriteFolder.Items
      {
         get { return this.items; }
      }

      #endregion

      #region IBaseFolder

      public IAsyncTask GetThumbnail(System.IO.Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
      {
         return new DummyAsyncTask(false, completed, userState);
      }

      #endregion

      /// <summary>
      /// Reports success without writing. Folder and item records are written by
      /// FavoriteFolderList.OnSave into the shared list file.
      /// </summary>
      protected override bool OnSaveWork(AsyncTask task, object userState)
      {
         return true;
      }

      protected override FileManager FileManager
      {
         get
         {
            return this.owner.Device.FileManager;
         }
      }

      /// <summary>
      /// Change tracking is reset for the folder first and then for each of its items, so one call
      /// settles the whole folder.
      /// </summary>
      public override void AcceptChanges()
      {
         base.AcceptChanges();
         this.items.AcceptChanges();
      }

      #region IObjectIdKeyDataItem

      public object Id
      {
         get
         {
            return this.Record.Id;
         }
         set
         {
            // The value must be a boxed long. FavoriteFolderList.Add passes ++maxId, which is a
            // long.
            this.Record.Id = (long) value;
         }
      }

      #endregion

      #region IBaseFolder

      string IBaseFolder.Title
      {
         get { return this.Title; }
         set { this.Title = value; }
      }

      MediaFolderCategory IBaseFolder.Category
      {
         get { return this.Category; }
      }

      Core.MediaAttributes IBaseFolder.Attributes
      {
         get { return this.Attributes; }
      }
      #endregion

      #region IMobileItemSync

      IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
      {
         return this.Save(callback, userState);
      }

      #endregion

   }
}
