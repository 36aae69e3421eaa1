/*
 * Change markers: "+" in XML is Add (1), "-" is Remove (2), and None is 0.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum DataUpdateState
    {
        [XmlEnum("+")]
        Add = 1,
        [XmlEnum(null)]
        None = 0,
        [XmlEnum("-")]
        Remove = 2
    }
}
