/*
 * Message body carrying a confirmonphone element whose type field holds a RootRequestConfirmType
 * value.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public class RootRequestConfirmMsgBody : MsgBody
    {
        [XmlElement("confirmonphone")]
        public RootRequestConfirmNode item;

        public class RootRequestConfirmNode
        {
            public RootRequestConfirmType type;
        }
    }
}
