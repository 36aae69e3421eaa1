/*
 * One confirm type with value 0, written in XML as "1"; requestpower is an alias of it.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum RootRequestConfirmType
    {
        [XmlEnum("1")]
        DaemonRequestRoot = 0,
        requestpower = DaemonRequestRoot
    }
}
