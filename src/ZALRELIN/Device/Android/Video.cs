/*
 * Holds one video's metadata in a VideoRecord and converts between that record and the protocol's
 * VideoNode. Saving turns the item's pending state into a VideoQuery set packet and runs it as a
 * DataItemIQQueryTask, which accepts or rejects the changes. Response hooks for delete and update
 * adjust that outcome. Uploads, reads, thumbnails and streams go to the owning device's transfer
 * coordinator or file manager, addressed by the record's path. The attrs flags track NewAdded and
 * Uploading through the upload cycle.
 */
namespace ZALRELIN.Device.Android
{
  using System;
  using System.IO;
  using ICSharpCode.SharpZipLib.Zip;
  using System.Drawing;
  using ZALRELIN.Device.Android.Protocols;
  using ZALRELIN.Device.Android.Protocols.Packets;

  [System.Diagnostics.DebuggerDisplayAttribute("id={id}, path={path}")]
  internal class Video : DataItem<Video.VideoRecord>, IVideo
  {
    VideoFolder folder;
    /// <summary>
    /// Local flags, kept outside the record; NewAdded and Uploading are set and cleared by the
    /// constructors, Load, Write and OnAddCompleted.
    /// </summary>
    MediaAttributes attrs;

    public class VideoRecord : DataRecord
    {
      public int id;
      public string name;
      public string filename;
      public string extension;
      public string path;
      public long filesize;
      public DateTime addedTime;
      public DateTime modifyTime;
      public double duration;
      public Size resolution;
      public StoreMedium storeMedia;
      public MediaType type = MediaType.Video;
      public MediaCategoryType cateType = MediaCategoryType.Video;
      public string mimetype;

      public VideoRecord()
      {
      }

      /// <summary>
      /// filesize uses node.filesize unless it is negative (including -1) and then falls back to
      /// node.size; filesize -1 with size 2048 gives 2048. A parent folder with id 3 changes the
      /// category to CameraVideo. Duration arrives in milliseconds, so 90500 becomes 90.5 seconds.
      /// Records built here always get ExtSDCard as store medium, and "clip.mp4" yields extension
      /// "mp4".
      /// </summary>
      public VideoRecord(VideoNode node)
      {
        this.id = node.id;
        this.name = node.name;
        this.path = node.path;
        this.filename = System.IO.Path.GetFileName(node.path);
        this.extension = System.IO.Path.GetExtension(node.path).TrimStart('.');
        this.filesize = node.filesize != -1 && node.filesize >= 0 ? node.filesize : node.size;
        if (node.folder != null && node.folder.id == 3)        
          this.cateType = MediaCategoryType.CameraVideo;
        
        this.duration = (double)node.duration / 1000.0;
        this.resolution = AndroidUtils.ResolutionFromString(node.resolution);
        this.storeMedia = StoreMedium.ExtSDCard;
        this.addedTime = AndroidUtils.AutoUTCToDateTime(node.addtime);
        this.modifyTime = AndroidUtils.AutoUTCToDateTime(node.lastmodified);
        this.mimetype = node.mimetype;
      }

      /// <summary>
      /// The id is always sent. Added sends path, sizes, duration (90.5 s becomes 90500),
      /// resolution and times, then falls through to Modified for the name. Modified sends only id
      /// and name, and any other state, such as Deleted, sends the id alone.
      /// </summary>
      public VideoNode ToNode(DataItemState state)
      {
        VideoNode node = new VideoNode();
        node.id = this.id;        
        switch (state)
        {
          case DataItemState.Added:
            node.path = this.path;
            node.size = this.filesize;
            node.filesize = this.filesize;
            node.duration = (long)(this.duration * 1000);
            node.resolution = AndroidUtils.ResolutionToString(this.resolution);
            node.addtime = AndroidUtils.DateTimeToUTC(this.addedTime);
            node.lastmodified = AndroidUtils.DateTimeToUTC(this.modifyTime);
            goto case DataItemState.Modified;

          case DataItemState.Modified:
            node.name= this.name;
            break;
        }
        return node;
      }
    }

    public Video(VideoFolder folder, ZALRELIN.Device.Android.Protocols.Packets.VideoNode node)
    {
      this.folder = folder;
      this.Record = new VideoRecord(node);
    }

    /// <summary>
    /// Used for new local items such as those from VideoList.Add, which pass id 0. The record is
    /// filled field by field, and the item is flagged NewAdded.
    /// </summary>
    public Video(VideoFolder folder, int id, string name, string path, DateTime addedTime, DateTime modifiedTime)
    {
      this.folder = folder;
      this.Record.id = id;
      this.Record.name = name;
      this.Record.path = path;
      this.Record.filename = System.IO.Path.GetFileName(path);
      this.Record.extension = System.IO.Path.GetExtension(path).TrimStart('.');
      this.Record.addedTime = addedTime;
      this.Record.modifyTime = modifiedTime;
      this.attrs = MediaAttributes.NewAdded;
    }

    /// <summary>
    /// Loads the media-scan result after an upload. Name and path are replaced only when non-empty,
    /// while size, duration, resolution and times are always overwritten. It neither accepts
    /// changes nor touches attrs; OnAddCompleted does the accepting.
    /// </summary>
    public void Load(ZALRELIN.Device.Android.Protocols.Packets.MediaScanResponse.MediaNode node)
    {
      this.Record.id = node.id;
      if (!string.IsNullOrEmpty(node.name))
        this.Record.name = node.name;
      if (!string.IsNullOrEmpty(node.path))
      {
        this.Record.path = node.path;
        this.Record.filename = System.IO.Path.GetFileName(node.path);
        this.Record.extension = System.IO.Path.GetExtension(node.path).TrimStart('.');
      }
      this.Record.filesize = node.size;
      this.Record.duration = (double)node.duration / 1000.0;
      this.Record.resolution = AndroidUtils.ResolutionFromString(node.resolution);
      this.Record.addedTime = AndroidUtils.AutoUTCToDateTime(node.addtime);
      this.Record.modifyTime = AndroidUtils.AutoUTCToDateTime(node.lastmodified);
    }

    /// <summary>
    /// Replaces the whole record, clears NewAdded and accepts changes, so data loaded from the
    /// device does not count as a pending edit.
    /// </summary>
    public void Load(VideoNode node)
    {
      this.Record = new VideoRecord(node);
      this.attrs &= ~MediaAttributes.NewAdded;
      this.AcceptChanges();
    }

    public void ResetNewAdded()
    {
      this.attrs &= ~MediaAttributes.NewAdded;
    }

    /// <summary>
    /// Returns null, and starts nothing, when GetSaveTask has nothing to send. Otherwise it returns
    /// the task itself after starting it on the folder owner's session.
    /// </summary>
    public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
    {
      IQQueryTask task = this.GetSaveTask(completed, userState);
      if (task != null)
        task.Start(this.folder.Owner.Session);
      return task;
    }

    /// <summary>
    /// A deleted item with id 0 has no device id to remove, so it is accepted locally and
    /// completion is reported at once, with null returned. A modified item with id 0, and any Added
    /// or other state, also yields null. Uploads go through Write instead.
    /// </summary>
    public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
    {
      switch (this.ItemState)
      {
        case DataItemState.Deleted :
                    if (this.Id == 0)
                    {
                        this.AcceptChanges();
                        if (completed != null)
                            completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Completed, 0, string.Empty, SyncItemAction.Delete));
                    }
                    else
                        return this.GetSaveTask(MediaAction.remove, this.OnDeleted, completed, userState);
                    break;
        case DataItemState.Modified:
          if (this.Id != 0)
            return this.GetSaveTask(MediaAction.update, this.OnSaveChanged, completed, userState);
          break;
      }
      return null;
    }

    void OnDeleted(object sender, IQResponseEventArgs e)
    {
      if (e.State == IQResponseType.error)
      {
        string err = e.ErrorText;
        if (!string.IsNullOrEmpty(err))
        {
          if (err.StartsWith("content://", StringComparison.InvariantCultureIgnoreCase) && err.EndsWith(" not found"))
          {
            e.State = IQResponseType.response;
            this.AcceptChanges();
          }
        }
      }
    }

    IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler response, SyncItemCompletedHandler completed, object userState)
    {
        // The node is built from the current ItemState, so a remove sends only the id and an
        // update sends id and name.
        VideoNode node = this.Record.ToNode(this.ItemState);
        IQPacket packet = new IQPacket(IQPacketType.set, new VideoQuery(action, node));
        return new DataItemIQQueryTask(this, packet, response, completed, userState);        
    }

    /// <summary>
    /// After a successful update the local path follows the new title, keeping the directory and
    /// extension: "/sdcard/Movies/a.mp4" titled "b" becomes "/sdcard/Movies/b.mp4". The edit is
    /// wrapped and accepted so the path change is not left pending.
    /// </summary>
    void OnSaveChanged(object sender, IQResponseEventArgs e)
    {
      if (e.State == IQResponseType.response)
      {
        string extension = System.IO.Path.GetExtension(this.Record.path);
        string dest = AndroidUtils.PathCombile(AndroidUtils.GetDirectoryName(this.Record.path), this.Record.name + extension);
        if (dest != this.Record.path)
        {
          BeginEdit();
          this.Record.path = dest;
          EndEdit();
          AcceptChanges();
        }
      }
    }

    /// <summary>
    /// The caller's completion is stored in the transfer task's Tag and fetched back in
    /// OnAddCompleted. The size is taken from sourceStream.Length, so the stream must report its
    /// length.
    /// </summary>
    public IAsyncTask Write(Stream sourceStream, SyncCompletedHandler completed, object userState)
    {
      this.attrs |= MediaAttributes.Uploading;
      this.Record.filesize = sourceStream.Length;
      SendMediaTransferItem task = this.folder.Owner.Device.TransferCoord.AddMediaFileTask(sourceStream, this.Path, false, this.OnAddCompleted, userState);
      task.Tag = completed;
      return task;
    }

    /// <summary>
    /// Both flags are cleared whatever the result. On success, an item that was not detached in the
    /// meantime loads the scan result, when one is present, and accepts changes. The caller's
    /// handler then gets this video as sender.
    /// </summary>
    void OnAddCompleted(object sender, SyncCompletedEventArgs e)
    {
      SendMediaTransferItem mediaTask = (SendMediaTransferItem)sender;
      this.attrs &= ~MediaAttributes.NewAdded;
      this.attrs &= ~MediaAttributes.Uploading;

      if (e.Result == SyncResult.Completed)
      {
        if (this.ItemState != DataItemState.Detached)
        {
          if (mediaTask.ScanResult.mediascanner != null)
            this.Load(mediaTask.ScanResult.mediascanner);
          this.AcceptChanges();
        }
      }
      SyncCompletedHandler completedHandler = mediaTask.Tag as SyncCompletedHandler;
      if (completedHandler != null)
        completedHandler(this, e);
    }

    public IAsyncTask GetThumbnail(Stream stream, Size resolution, SyncCompletedHandler completed, object userState)
    {
      // Passes both the id and the path of the video to the transfer coordinator.
      return this.folder.Owner.Device.TransferCoord.AddReceiveThumbnailTask(this.Id, resolution, this.Path, stream, false, ThumbnailType.video, completed, userState);
    }

    public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
    {
      throw new NotSupportedException();
    }

    public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
    {
      return this.folder.Owner.Device.TransferCoord.AddReceiveTask(this.Path, destStream, false, completed, userState);
    }

    public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
    {
      return this.folder.Owner.Device.TransferCoord.AddReceiveFileTask(this.Path, destPath, completed, userState);
    }

    public Stream Open(FileStreamAccess mode, FileOptions options)
    {
      return this.folder.Owner.Device.FileManager.Open(this.Path, mode, options);
    }

    public VideoFolder Folder
    {
      get { return this.folder; }
    }

    object IObjectIdKeyDataItem.Id 
    {
        get { return this.Record.id; }
    }

    public int Id
    {
      get { return this.Record.id; }
    }

    /// <summary>
    /// True while the id is still 0, that is, before the device has assigned one. This is
    /// independent of the Uploading flag in Attributes.
    /// </summary>
    public bool IsUploading
    {
      get { return this.Record.id == 0; }
    }

    public string Title
    {
      get { return this.Record.name; }
      set { this.Record.name = value; }
    }

    public string FileName
    {
      get { return this.Record.filename; }
    }

    public string Extension
    {
      get { return this.Record.extension; }
    }

    public string Path
    {
      get
      {
        return this.Record.path;
      }
    }

    public long Size
    {
      get { return this.Record.filesize; }
    }

    public DateTime AddedTime
    {
      get { return this.Record.addedTime; }
    }

    public DateTime ModifiedTime
    {
      get { return this.Record.modifyTime; }
    }

    public double Duration
    {
      get { return this.Record.duration; }
    }

    public Size Resolution
    {
      get { return this.Record.resolution; }
    }

    public StoreMedium StoreMedium
    {
      get { return this.Record.storeMedia; }
    }

    public MediaType MediaType
    {
      get { return this.Record.type; }
    }

    public MediaAttributes Attributes
    {
      get { return this.attrs; }
    }

    public MediaCategoryType Category
    {
      get { return this.Record.cateType; }
    }

    public string MimeType
    {
      get { return this.Record.mimetype; }
    }

    /// <summary>
    /// Artist, Album, Genre and Year hold nothing for videos; the getters return constants and the
    /// setters discard the value.
    /// </summary>
    public string Artist
    {
      get { return string.Empty; }
      set {  }
    }

    public string Album
    {
      get { return string.Empty; }
      set {  }
    }

    public string Genre
    {
      get { return string.Empty; }
      set {  }
    }

    public int Year
    {
      get { return 0; }
      set {  }
    }    
  }
}
