/*
 * Holds one folder's videos, creates new entries under that folder's path, and bumps the owner's
 * folder-list version when a video commits.
 */
namespace ZALRELIN.Device.Android
{
  using System.Collections.Generic;
  using System.IO;
  using ZALRELIN.Device.Android.Protocols.Packets;
  using ZALRELIN;
  [System.Diagnostics.DebuggerDisplayAttribute("folder={folder}")]
  internal class VideoList : DataItemList<Video, IVideo>, IVideoList
  {
    VideoFolder folder;
    public VideoList(VideoFolder folder)
    {
      this.folder = folder;
    }

    /// <summary>
    /// A commit of any video here also increments the folder list's version.
    /// </summary>
    protected override void OnItemCommited(DataItemCommitEventArgs e)
    {
      base.OnItemCommited(e);
      ((DataItemListInternal)this.folder.Owner.Folders).IncVersion();
    }

    public IVideo Add(string fileName)
    {
      return this.Add(fileName, MediaCategoryType.Video);
    }

    /// <summary>
    /// "trip.mp4" gives title "trip". The path is joined to the folder path, the id is 0, and both
    /// times are the local current time.
    /// </summary>
    public IVideo Add(string fileName, MediaCategoryType category)
    {
      string path = AndroidUtils.PathCombile(this.folder.Path, fileName);
      Video obj = new Video(this.folder, 0, Path.GetFileNameWithoutExtension(fileName), path, System.DateTime.Now, System.DateTime.Now);
      this.Add(obj);
      return obj;
    }

    void IVideoList.Clear()
    {
      base.Clear();
    }

    bool IVideoList.Remove(IVideo value)
    {
      return base.Remove(value);
    }

    void IVideoList.RemoveAt(int index)
    {
      base.RemoveAt(index);
    }

    IVideo IVideoList.this[int index]
    {
      get { return base[index]; }
    }
  }
}
