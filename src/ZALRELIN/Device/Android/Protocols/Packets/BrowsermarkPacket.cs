/*
 * Bookmark record under the root element browsermark; lastvisit and creation are doubles, unlike
 * the long times in other packets.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    [XmlRoot("browsermark")]
    public class BrowsermarkPacket
    {
        public int id;
        public string name;
        public string location;
        public int visitnumber;
        public double lastvisit;
        public double creation;
    }
}
