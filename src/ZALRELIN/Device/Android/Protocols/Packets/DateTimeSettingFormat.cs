/*
 * Date display orders read from XML as "1" to "4", each equal to the member's numeric value.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum DateTimeSettingFormat
    {
        [XmlEnum("1")]
        normal = 1,
        [XmlEnum("2")]
        monthdayyear = 2,
        [XmlEnum("3")]
        daymonthyear = 3,
        [XmlEnum("4")]
        yearmonthday = 4
    }
}
