/*
 * SMS action read from XML: "added" is Added (1), and None is 0.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum SmsAction
    {
        [XmlEnum("added")]
        Added = 1,
        [XmlEnum("")]
        None = 0
    }
}
