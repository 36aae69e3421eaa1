/*
 * Message body announcing an added package, carried in a packageadd element holding its name.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public class AppPackageAddMsgBody : MsgBody
    {
        [XmlElement("packageadd")]
        public PackageAddNode item;

        public class PackageAddNode
        {
            public string name;
        }
    }
}
