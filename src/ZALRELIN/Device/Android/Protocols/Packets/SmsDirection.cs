/*
 * SMS direction read from XML as "0" for Inbox and "1" for Outbox.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum SmsDirection
    {
        [XmlEnum("0")]
        Inbox = 0,
        [XmlEnum("1")]
        Outbox = 1
    }
}
