/*
 * Represents one favorite entry backed by a FavoriteItemRecord, exposing its own id, the folder id
 * and the media id as objects. Order, Media and Folder are auto-properties that live only on this
 * object, outside the record.
 */
namespace ZALRELIN.Device.Backup
{
   internal class FavoriteItem : DeviceObject<Serialization.FavoriteItemRecord>, IFavoriteItem
   {
      /// <summary>
      /// Reference to the folder that owns the item. It is set by both constructors.
      /// </summary>
      FavoriteFolder folder;

      public FavoriteItem(FavoriteFolder folder)
      {
         this.folder = folder;
      }

      public FavoriteItem(FavoriteFolder folder, Serialization.FavoriteItemRecord record)
         : this(folder)
      {
         Record = record;
      }
      #region IFavoriteItem

      public object Id
      {
         get
         {
            return this.Record.Id;
         }
         set
         {
            // This setter and the FolderId and MediaId setters unbox directly, so any value that
            // is not a boxed long throws on assignment.
            this.Record.Id = (long) value;
         }
      }


      public object FolderId
      {
         get
         {
            return this.Record.FolderId;
         }
         set
         {
            this.Record.FolderId = (long)value;
         }
      }


      public object MediaId
      {
         get
         {
            return this.Record.MediaId;
         }
         set
         {
            this.Record.MediaId = (long)value;
         }
      }

      public int Order
      {
         get;
         set;
      }

      public IMedia Media
      {
         get;
         set;
      }

      public IMediaFolder Folder
      {
         get;
         set;
      }

      IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
      {
         return this.Save(callback, userState);
      }
      #endregion
   }
}
