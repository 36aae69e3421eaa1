/*
 * Ringtone kinds: Call is "1" and SMS is "2" in XML, matching their values, while Alarm is 3 in
 * code but "4" in XML.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum RingTonetype
    {
        [XmlEnum("1")]
        Call = 1,
        [XmlEnum("2")]
        SMS = 2,
        [XmlEnum("4")]
        Alarm = 3
    }
}
