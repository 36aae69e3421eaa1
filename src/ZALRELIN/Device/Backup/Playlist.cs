/*
 * Represents one playlist backed by a PlaylistRecord, and owns a PlaylistItems list. Every read of
 * Record rebuilds the record's Items from that list, so serialization through Record sees the
 * current items. Assign copies the title, ordering, smart and shuffle settings from another
 * playlist and converts its times from local to UTC. Times left at DateTime.MinValue are skipped.
 * Attributes are set once at construction, and Kind and Category are constants.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Backup
{
   internal class Playlist : DeviceObject<PlaylistRecord>, IPlaylist
   {
      private Playlists owner;
      private PlaylistItems items;
      /// <summary>
      /// Every playlist starts with these flags, and nothing in this class changes them.
      /// </summary>
      private MediaAttributes attrs = MediaAttributes.Write | MediaAttributes.SystemFile | MediaAttributes.IncludeMtp;

      internal Playlist(Playlists owner, PlaylistRecord record)
      {
         this.owner = owner;
         this.items = new PlaylistItems(this);

         this.Record = record;
      }

      internal Playlist(Playlists owner, string name)
      {
         this.owner = owner;
         this.items = new PlaylistItems(this);

         // Only the title is set here. Playlists.Add assigns the id right after construction.
         this.Record.Title = name;
      }

      public virtual void Assign(IPlaylist source)
      {
         // A null source leaves the record untouched. Reversed and the ids are not copied by this
         // method.
         if (source != null)
         {
            Record.Title = source.Title;

            Record.PlayOrder = source.PlayOrder;
            Record.IsSmart = source.IsSmart;
            Record.IsFolder = source.IsFolder;
            Record.Shuffled = source.Shuffled;
            Record.ShuffleItems = source.ShuffleItems;
            Record.SmartCriteria = source.SmartCriteria;
            Record.SmartInfo = source.SmartInfo;

            // DateTime.MinValue counts as unset, so the record keeps its existing time instead of
            // receiving a converted value.
            if (source.AddedTime != DateTime.MinValue)
            {
               Record.AddedTime = source.AddedTime.LocalToUtc();
            }

            if (source.ModifiedTime != DateTime.MinValue)
            {
               Record.ModifiedTime = source.ModifiedTime.LocalToUtc();
            }
         }
      }

      #region IPlaylist

      /// <summary>
      /// Each read rebuilds Items from the item list. Every property here that goes through Record,
      /// such as Title or Id, triggers this rebuild too.
      /// </summary>
      public override PlaylistRecord Record
      {
         get
         {
            PlaylistRecord rec = base.Record;
            rec.Items = items.GetRecords<PlaylistItemRecord>();
            return rec;
         }
      }

      /// <summary>
      /// Resets change tracking for the playlist and then for each of its items.
      /// </summary>
      public override void AcceptChanges()
      {
         base.AcceptChanges();
         this.items.AcceptChanges();
      }

      public IAsyncTask GetThumbnail(System.IO.Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
      {
         // No thumbnail task is created; callers receive null.
         return null;
      }

      #endregion

      #region IObjectIdKeyDataItem

      object IObjectIdKeyDataItem.Id
      {
         // Returns the record's long id boxed, whereas the public Id below is an int.
         get { return this.Record.Id; }
      }

      #endregion

      #region IBaseFolder

      public int Id
      {
         get
         {
            // Narrows the long record id to int with a cast. Playlists uses this int value for
            // Find and for its maxId counter.
            return (int) Record.Id;
         }
         set
         {
            Record.Id = value;
         }
      }

      public string Title
      {
         get
         {
            return Record.Title;
         }
         set
         {
            Record.Title = value;
         }
      }

      public PlaylistKind Kind
      {
         get
         {
            return PlaylistKind.Normal;
         }
      }


      public MediaAttributes Attributes
      {
         get
         {
            return attrs;
         }
      }

      public MediaFolderCategory Category
      {
         get
         {
            return MediaFolderCategory.Playlist;
         }
      }

      #endregion

      #region IPlaylist

      IPlaylistItems IPlaylist.Items
      {
         get
         {
            return this.items;
         }
      }

      public PlaylistItems Items
      {
         get
         {
            return this.items;
         }
      }


      private long ParentId
      {
         get
         {
            return Record.ParentId;
         }
      }

      object IPlaylist.ParentId
      {
         get
         {
            return Record.ParentId;
         }
      }

      public bool IsSmart
      {
         get
         {
            return Record.IsSmart;
         }
      }

      public bool IsFolder
      {
         get
         {
            return Record.IsFolder;
         }
      }

      public byte[] SmartCriteria
      {
         get
         {
            return Record.SmartCriteria;
         }
      }

      public byte[] SmartInfo
      {
         get
         {
            return Record.SmartInfo;
         }
      }

      public DateTime AddedTime
      {
         get
         {
            return Record.AddedTime;
         }
      }

      public DateTime ModifiedTime
      {
         get
         {
            return Record.ModifiedTime;
         }
      }

      public bool Shuffled
      {
         get
         {
            return Record.Shuffled;
         }
      }

      public bool Reversed
      {
         get
         {
            return Record.Reversed;
         }
      }

      public int PlayOrder
      {
         get
         {
            return Record.PlayOrder;
         }
      }

      public bool ShuffleItems
      {
         get
         {
            return Record.ShuffleItems;
         }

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
