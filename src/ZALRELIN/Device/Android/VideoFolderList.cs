/*
 * Keeps the folder list of a VideoManager. It creates folders with normalized paths, finds them by
 * case-insensitive path, and supplies a camera folder on demand. The explicit interface members
 * forward to the base list.
 */
namespace ZALRELIN.Device.Android
{
  using System.Collections.Generic;
  using System.IO;
  using ZALRELIN.Device.Android.Protocols.Packets;
  using ZALRELIN;

  [System.Diagnostics.DebuggerDisplayAttribute("path={path}")]
  internal class VideoFolderList : DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
  {
    VideoManager owner;
    internal VideoFolderList(VideoManager owner)
    {
      this.owner = owner;
    }

    public IVideoFolder Add(string path, MediaFolderCategory category)
    {
      // Separators are normalized before the folder is built, and the folder is flagged as new and
      // hidden from the file system and online store.
      path = AndroidUtils.PathRepaceDirectorySeperatorChars(path);
      VideoFolder folder = new VideoFolder(this.owner, path, category, MediaAttributes.HideFileSystemFolder | MediaAttributes.NewAdded | MediaAttributes.HideInOnlineStore);
      this.Add(folder);
      return folder;
    }

    /// <summary>
    /// Returns the first folder in the Camera category. If none exists, it adds one at
    /// "DCIM/Camera" under the card root and accepts it at once, so it does not count as a pending
    /// addition.
    /// </summary>
    public VideoFolder CameraFolder
    {
      get
      {
        foreach (VideoFolder folder in this)
        {
          if (folder.Category == MediaFolderCategory.Camera)
            return folder;
        }
        VideoFolder cameraFolder = new VideoFolder(this.owner, AndroidUtils.PathCombile(owner.Device.StorageInfos.Card.RootPath, "DCIM/Camera"), MediaFolderCategory.Camera, MediaAttributes.HideInPC | MediaAttributes.HideInOnlineStore);
        this.ListAdd(cameraFolder);
        cameraFolder.AcceptChanges();
        return cameraFolder;
      }
    }

    IVideoFolder IVideoFolderList.CameraFolder
    {
      get { return this.CameraFolder; }
    }

    /// <summary>
    /// The first folder whose path matches, ignoring case, or null when none does.
    /// </summary>
    public VideoFolder Find(string path)
    {
      foreach (VideoFolder folder in this)
      {
        if (string.Compare(folder.Path, path, true) == 0)
          return folder;
      }
      return null;
    }

    IVideoFolder IVideoFolderList.Find(string path)
    {
      return this.Find(path);
    }

    void IVideoFolderList.Clear()
    {
      base.Clear();
    }

    bool IVideoFolderList.Remove(IVideoFolder value)
    {
      return base.Remove(value);
    }

    void IVideoFolderList.RemoveAt(int index)
    {
      base.RemoveAt(index);
    }

    IVideoFolder IVideoFolderList.this[int index]
    {
      get { return base[index]; }
    }
  }
}
