/*
 * Call log kinds whose XML text is each member's own numeric value, from Unknown "0" to Unsaved
 * "5", so casts and XML agree.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum CallLogType
    {
        [XmlEnum("0")]
        Unknown = 0,
        [XmlEnum("1")]
        Incoming_Type = 1,
        [XmlEnum("2")]
        Outgoing_Type = 2,
        [XmlEnum("3")]
        MISSED_TYPE = 3,
        [XmlEnum("4")]
        IncomingMissed = 4,
        [XmlEnum("5")]
        Unsaved = 5
    }
}
