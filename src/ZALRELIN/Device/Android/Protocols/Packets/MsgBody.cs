/*
 * Base body of msg packets, holding ns, from and to attributes plus text content; subclasses add
 * their own child elements.
 */
using System.Linq ;
using System.Xml.Serialization ;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    [XmlRoot("body")]
    public class MsgBody
    {
        [XmlAttribute]
        public string ns;
        [XmlAttribute]
        public string from;
        [XmlAttribute]
        public string to;
        [XmlText]
        public string Text;

    }
}
