namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The iTunes library opened as a device, with the playlists it holds.
    /// </summary>
    public class MusicDevice
    {
        public MusicDevice(IMobileDevice device, PlayListInfo[] playLists)
        {
            this.Device = device;
            this.PlayLists = playLists;
        }

        public IMobileDevice Device { get; private set; }

        public PlayListInfo[] PlayLists { get; private set; }
    }
}
