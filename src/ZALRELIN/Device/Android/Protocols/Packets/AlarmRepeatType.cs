/*
 * Alarm repeat days as bit flags, each read from XML as its decimal value.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    [System.Flags]
    public enum AlarmRepeatType
    {
        /// <summary>
        /// never (0x80 = 128) sits above the seven day bits, which together make 127; monday |
        /// friday is 2 + 32 = 34.
        /// </summary>
        [XmlEnum("128")]
        never = 0x80,
        [XmlEnum("64")]
        saturday = 0x40,
        [XmlEnum("32")]
        friday = 0x20,
        [XmlEnum("16")]
        thursday = 0x10,
        [XmlEnum("8")]
        wednesday = 8,
        [XmlEnum("4")]
        tuesday = 4,
        [XmlEnum("2")]
        monday = 2,
        [XmlEnum("1")]
        sunday = 1
    }
}
