/*
 * Represents one video on a backup device, keeping its fields in a VideoRecord and inheriting file
 * access, metadata and duration from PlayableMedia. Most members are explicit implementations of
 * IFileMedia, IBaseMedia, IBaseMetaInfo, IPlayableMedia and IObjectIdKeyDataItem. Each of them
 * forwards to the inherited member of the same name, so every interface view reads and writes the
 * same values. File operations reach their FileManager through the containing folder's owner
 * device. Assign copies the shared fields and, when the source is a video, also its resolution.
 */
using System;
using Core = ZALRELIN.Device;
using System.Drawing;

namespace ZALRELIN.Device.Backup
{
   internal class Video : PlayableMedia<Serialization.VideoRecord>, IVideo
   {
      /// <summary>
      /// Containing folder. FileManager is resolved through it, so file access needs a folder whose
      /// owner and device are set.
      /// </summary>
      private VideoFolder folder;

      /// <summary>
      /// Used for stored records. Unlike the other constructor, it sets neither the id nor
      /// MediaType; both come from the record and the base class.
      /// </summary>
      public Video(VideoFolder folder, Serialization.VideoRecord record)
      {
         this.folder = folder;
         this.Record = record;
      }

      /// <summary>
      /// Used for new files. It passes the full name and category to the base constructor, then
      /// sets the given id and marks the media type as Video.
      /// </summary>
      public Video(VideoFolder folder, long id, string fullName, MediaCategoryType category)
         : base(fullName, category)
      {
         this.folder = folder;
         this.Record.Id = id;
         this.MediaType = Core.MediaType.Video;
      }

      /// <summary>
      /// Looked up through the folder, owner and device on each access rather than cached, so it
      /// follows the device's current FileManager.
      /// </summary>
      public override FileManager FileManager
      {
         get
         {
            return folder.Owner.Device.FileManager;
         }
      }

      public override void Assign(object source)
      {
         // The base copy runs for any source. Resolution is copied only from an IVideo; for other
         // sources the existing resolution stays.
         base.Assign(source);

         IVideo video = source as IVideo;
         if (video != null)
         {
            this.Record.Resolution = video.Resolution;
         }
      }

      public Size Resolution
      {
         get
         {
            return Record.Resolution;
         }
         set
         {
            Record.Resolution = value;
         }
      }

      #region IPlayableMedia

      MediaCategoryType IMedia.Category
      {
         get { return this.Category; }
      }

      #endregion

      #region IFileMedia

      /// <summary>
      /// This member and the other explicit interface members below forward to the inherited
      /// members, so changing the inherited behaviour changes every interface view.
      /// </summary>
      string IFileMedia.FileName
      {
         get { return this.FileName; }
      }

      string IFileMedia.Path
      {
         get { return this.Path; }
      }

      string IFileMedia.Extension
      {
         get { return this.Extension; }
      }

      string IFileMedia.MimeType
      {
         get { return this.MimeType; }
      }

      Core.StoreMedium IFileMedia.StoreMedium
      {
         get { return this.StoreMedium; }
      }

      Core.MediaAttributes IFileMedia.Attributes
      {
         get { return this.Attributes; }
      }

      /// <summary>
      /// Open, Read, Write and the thumbnail calls pass their arguments, including the callback and
      /// user state, straight to PlayableMedia.
      /// </summary>
      System.IO.Stream IFileMedia.Open(FileStreamAccess mode, System.IO.FileOptions options)
      {
         return this.Open(mode, options);
      }

      IAsyncTask IFileMedia.Read(System.IO.Stream destStream, SyncCompletedHandler completed, object userState)
      {
         return this.Read(destStream, completed, userState);
      }

      IAsyncTask IFileMedia.Read(string destPath, SyncCompletedHandler completed, object userState)
      {
         return this.Read(destPath, completed, userState);
      }

      IAsyncTask IFileMedia.Write(System.IO.Stream stream, SyncCompletedHandler completed, object userState)
      {
         return this.Write(stream, completed, userState);
      }

      IAsyncTask IFileMedia.GetThumbnail(System.IO.Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
      {
         return this.GetThumbnail(destStream, resolution, completed, userState);
      }

      IAsyncTask IFileMedia.SetThumbnail(System.IO.Stream sourceStream, SyncCompletedHandler completed, object userState)
      {
         return this.SetThumbnail(sourceStream, completed, userState);
      }

      #endregion

      #region IBaseMedia

      string IBaseMedia.Title
      {
         get { return this.Title; }
         // Setting the title through the interface writes the same inherited property the
         // record-backed object uses.
         set { this.Title = value; }
      }

      MediaType IBaseMedia.MediaType
      {
         get { return this.MediaType; }
      }

      long IBaseMedia.Size
      {
         get { return this.Size; }
      }

      DateTime IBaseMedia.AddedTime
      {
         get { return this.AddedTime; }
      }

      DateTime IBaseMedia.ModifiedTime
      {
         get { return this.ModifiedTime;  }
      }
      #endregion

      /// <summary>
      /// Saving through the sync interface uses the inherited Save with the caller's callback and
      /// state.
      /// </summary>
      IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
      {
         return this.Save(callback, userState);
      }

      #region IBaseMetaInfo

      string IBaseMetaInfo.Artist
      {
         get
         {
            return this.Artist;
         }
         // Metadata setters write the inherited properties, so edits made through IBaseMetaInfo
         // are what a later save stores.
         set
         {
            this.Artist = value;
         }
      }

      string IBaseMetaInfo.Album
      {
         get
         {
            return this.Album;
         }
         set
         {
            this.Album = value;
         }
      }

      string IBaseMetaInfo.Genre
      {
         get
         {
            return this.Genre;
         }
         set
         {
            this.Genre = value;
         }
      }

      int IBaseMetaInfo.Year
      {
         get
         {
            return this.Year;
         }
         set
         {
            this.Year = value;
         }
      }


      #endregion

      double IPlayableMedia.Duration
      {
         get { return this.Duration; }
      }

      #region IObjectIdKeyDataItem

      object IObjectIdKeyDataItem.Id
      {
         // Boxes the inherited Id for keyed lookups in the item lists.
         get { return this.Id; }
      }

      #endregion
   }
}
