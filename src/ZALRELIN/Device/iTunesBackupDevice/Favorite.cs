namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A favourites album of the backup's photos; its items reach the photo database through the
    /// photo manager.
    /// </summary>
    internal class Favorite
    {
        private PhotoManager parent;

        public Favorite(PhotoManager parent)
        {
            this.parent = parent;
        }

        public PhotoManager Parent
        {
            get { return parent; }
        }
    }
}
