/*
 * Wraps one playlist entry node, either taken from a parsed library node or built new with a
 * zeroed 64-byte header, and reads or writes its track Id in the library's byte order.
 */
namespace Syromex.iTunes
{
    /// <summary>
    /// One track of a playlist ("hptm"); the track's Id sits at header bytes 12 to 15.
    /// </summary>
    public class PlaylistItem : IItem
    {
        //Signature = "hptm"
        const int HEAD_LENGTH = 64;

        NodeContainer data;
        Endian endian;

        internal PlaylistItem(INode node, Endian endian)
        {
            this.endian = endian;
            data = iTunesLibrary.ConvertNodeContainer(node, "hptm");
        }

        internal PlaylistItem(int trackId, Endian endian)
        {
            // This must come before the TrackId assignment, because the setter writes in this byte
            // order.
            this.endian = endian;
            data = new NodeContainer("hptm", new byte[HEAD_LENGTH]);
            this.TrackId = trackId;
        }

        public int TrackId
        {
            get { return EndianAwareBinaryReader.ReadInt32(this.data.Header, 12, endian); }
            private set { EndianAwareBinaryWriter.WriteInt(this.data.Header, 12, value, endian); }
        }

        public INode Data
        {
            get { return data; }
        }
    }
}
