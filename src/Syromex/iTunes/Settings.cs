namespace Syromex.iTunes
{
    /// <summary>
    /// The library's settings section (hdsm type 12); it is kept and written back unchanged.
    /// </summary>
    public class Settings
    {
        NodeContainer data;
        Endian endian;

        public Settings(NodeContainer node, Endian endian)
        {
            this.endian = endian;
            data = iTunesLibrary.ConvertNodeContainer(node, "hdsm");
        }
    }
}
