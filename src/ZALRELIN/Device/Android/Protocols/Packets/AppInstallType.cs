/*
 * Install kinds read from XML booleans: "true" is System (1), "false" is None (0).
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum AppInstallType
    {
        [XmlEnum("true")]
        System = 1,
        [XmlEnum("false")]
        None = 0
    }
}
