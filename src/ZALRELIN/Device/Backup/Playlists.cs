/*
 * Holds the playlists of a backup device and stores them in one property-list file called
 * Playlist.list through the device's FileManager. OnLoad clears the list, rebuilds each playlist
 * and its items from the stored records, resets their change tracking and raises maxId to the
 * highest playlist id. OnSave writes the playlist records, whose Items each Playlist.Record read
 * refreshes, and accepts changes only if the write succeeds. Add gives each new playlist the next
 * id after maxId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALRELIN.Device.Backup
{
   internal class Playlists : ReadWriteSyncItemList<Playlist, IPlaylist>, IPlaylists
   {
      private BackupDevice device;
      private const string PlayListName = "Playlist.list";
      private int maxId;

      internal Playlists(BackupDevice device)
      {
         this.device = device;
      }


      protected override bool OnLoad(AsyncTask task, object userState)
      {
         // Clearing first keeps a reload from duplicating entries. maxId is not reset, so ids
         // handed out before the reload are not reused.
         base.ListClear();
         Serialization.PlaylistContent plcon = device.FileManager.LoadPList<Serialization.PlaylistContent>(PlayListName);


         if (plcon != null)
         {
            foreach (var rec in plcon.Playlists)
            {
               var playlist = new Playlist(this, rec);
               // Id is read from the record and narrowed to int, so the counter tracks the int
               // value.
               maxId = Math.Max(maxId, playlist.Id);
               this.ListAdd(playlist);
               playlist.AcceptChanges();

               foreach (Serialization.PlaylistItemRecord item in rec.Items)
               {
                  // Each PlaylistItem built from a record raises the static item counter, so new
                  // items later get ids above every loaded one.
                  var music = new PlaylistItem(playlist, item);
                  playlist.Items.ListAdd(music);
                  music.AcceptChanges();
               }
            }
         }
         return true;
      }

      protected override bool OnSave(AsyncTask task, object userState)
      {
         Serialization.PlaylistContent ptable = new Serialization.PlaylistContent();
         ptable.Playlists = this.GetRecords<Serialization.PlaylistRecord>();

         bool ret = device.FileManager.SavePList(PlayListName, ptable);
         // Changes are accepted only after a successful write. A failed save leaves change
         // tracking unchanged.
         if (ret)
         {
            this.AcceptChanges();
         }
         return ret;
      }

      #region IPlaylists

      IPlaylist IPlaylists.Find(object id)
      {
         // The key must be a boxed int; a key of any other type throws when it is unboxed.
         return this.Find((int)id);
      }

      public Playlist Find(int id)
      {
         foreach (Playlist pl in this)
         {
            // Linear scan that returns the first playlist with this id, or null if none has it.
            if (pl.Id == id)
            {
               return pl;
            }
         }
         return null;
      }

      public IPlaylist Add(string name)
      {
         var rec = new Playlist(this, name);
         // Counter continues from the highest loaded id, so new playlists get unused ids.
         rec.Id = ++maxId;
         this.Add(rec);
         return rec;
      }
      #endregion

      #region IPlaylists

      bool IPlaylists.Contains(IPlaylist value)
      {
         return this.Contains(value);
      }

      void IPlaylists.Clear()
      {
         this.Clear();
      }

      bool IPlaylists.Remove(IPlaylist value)
      {
         return this.Remove(value);
      }

      void IPlaylists.RemoveAt(int index)
      {
         this.RemoveAt(index);
      }

      IPlaylist IPlaylists.this[int index]
      {
         get { return this[index]; }
      }

      #endregion


   }
}
