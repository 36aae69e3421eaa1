/*
 * Message body announcing a removed package, carried in a packageremove element holding its name.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public class AppPackageRemoveMsgBody : MsgBody
    {
        [XmlElement("packageremove")]
        public PackageRemoveNode item;

        public class PackageRemoveNode
        {
            public string name;
        }
    }
}
