namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A song of the iTunes library as a transfer choice: its track id and file size.
    /// </summary>
    public class MusicDetail
    {
        public MusicDetail(int id, long size)
        {
            this.ID = id;
            this.Size = size;
        }

        public int ID { get; private set; }

        public long Size { get; private set; }
    }
}
