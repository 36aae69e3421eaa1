namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A playlist of the iTunes library as the restore list shows it; id -1 is the "All" list.
    /// </summary>
    public class PlayListInfo
    {
        public PlayListInfo(long id, string name, MusicDetail[] musics)
        {
            this.Id = id;
            this.Name = name;
            this.Musics = musics;
        }

        public long Id { get; private set; }

        public string Name { get; private set; }

        public MusicDetail[] Musics { get; private set; }

        public int MusicCount
        {
            get { return Musics.Length; }
        }
    }
}
