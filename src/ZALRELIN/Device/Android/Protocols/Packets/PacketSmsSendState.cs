/*
 * SMS box and send states read from XML as "0" to "6", each equal to the member value.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum PacketSmsSendState
    {
        [XmlEnum("0")]
        None = 0,
        /// <summary>
        /// Null shares 0 with None, so XML "null" and "0" both read as the same state.
        /// </summary>
        [XmlEnum("null")]
        Null = 0,
        [XmlEnum("1")]
        InBox = 1,
        [XmlEnum("2")]
        Sent = 2,
        [XmlEnum("3")]
        Draft = 3,
        [XmlEnum("4")]
        Pending = 4,
        [XmlEnum("5")]
        Fail = 5,
        [XmlEnum("6")]
        Sending = 6
    }
}
