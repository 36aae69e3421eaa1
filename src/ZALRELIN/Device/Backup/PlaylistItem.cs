/*
 * Wraps one playlist entry record, linking a media id to a playlist with an order value and an
 * in-memory Media reference. Item ids come from a single static counter shared by every playlist.
 * Loading a record raises the counter to that record's id, and the media-id constructor takes the
 * next value. As a result, new ids are unique across all playlists in the process, not only within
 * one playlist.
 */
namespace ZALRELIN.Device.Backup
{
   internal class PlaylistItem : DeviceObject<Serialization.PlaylistItemRecord>, IPlaylistItem
   {
      /// <summary>
      /// Being static, the counter persists across playlists and reloads for the life of the
      /// process, and it never decreases.
      /// </summary>
      private static int maxId = 0;
      private Playlist owner;
      private IPlayableMedia music;

      public PlaylistItem(Playlist owner, Serialization.PlaylistItemRecord record)
      {
         this.owner = owner;
         this.Record = record;
         // A null record skips the counter update. Example: loading items 4 and 9 leaves maxId at
         // 9, so the next new item gets 10.
         if (record != null && record.Id > maxId)
         {
            maxId = (int) record.Id;
         }
      }

      public PlaylistItem(Playlist owner, long mediaid)
      {
         this.owner = owner;
         this.Record.MediaId = mediaid;
         // Takes the next value of the shared counter, so the id does not depend on how many items
         // this playlist already has.
         this.Record.Id = ++maxId;
      }

      #region IPlaylistItem
      public object MediaId
      {
         get
         {
            return Record.MediaId;
         }
      }

      public int Order
      {
         get
         {
            return Record.Order;
         }
         set
         {
            Record.Order = value;
         }
      }
      #endregion

      #region IObjectIdKeyDataItem

      object IObjectIdKeyDataItem.Id
      {
         get { return this.Record.Id; }
      }

      #endregion

      #region IPlaylistItem

      public int Id
      {
         get
         {
            return (int) Record.Id;
         }
         set
         {
            Record.Id = value;
         }
      }

      /// <summary>
      /// Held only on this object. The record stores just the media id.
      /// </summary>
      public IPlayableMedia Media
      {
         get
         {
            return music;
         }
         set
         {
            music = value;
         }
      }

      #endregion
   }
}
