/*
 * Event states read from XML as "0" to "4", each equal to its numeric value, Unknown3 and Unknown4
 * included.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum EventStatus
    {
        [XmlEnum("0")]
        Tentative = 0,
        [XmlEnum("1")]
        Confirmed = 1,
        [XmlEnum("2")]
        Cancelled = 2,
        [XmlEnum("3")]
        Unknown3 = 3,
        [XmlEnum("4")]
        Unknown4 = 4
    }
}
