using ZALRELIN.Device;
using ZALRELIN.Device.iTunesBackupDevice;

namespace MobileTrans
{
    /// <summary>
    /// A playlist of the iTunes library in the restore list; the first one, "All", holds every
    /// song. Checked while the user has it chosen.
    /// </summary>
    public class IOSPlayListItem : IListItem
    {
        public IOSPlayListItem(IMobileDevice device, PlayListInfo playlistInfo, bool isAll)
        {
            this.Device = device;
            this.PlaylistInfo = playlistInfo;
            this.IsAll = isAll;
        }

        public IMobileDevice Device { get; private set; }

        public PlayListInfo PlaylistInfo { get; private set; }

        public bool IsAll { get; private set; }

        public bool IsPlayListChecked { get; private set; }

        public string playListName
        {
            get { return PlaylistInfo.Name; }
        }

        /// <summary>
        /// The size of the playlist's songs as text, e.g. "8 MB".
        /// </summary>
        public string allSize
        {
            get
            {
                long size = 0;
                foreach (MusicDetail music in PlaylistInfo.Musics)
                {
                    size += music.Size;
                }
                return TransferUtils.GetFileSizeStr(size, 1000);
            }
        }

        public void ResetCheck(bool isChecked)
        {
            IsPlayListChecked = isChecked;
        }
    }
}
