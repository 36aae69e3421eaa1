/*
 * Image rotation in degrees, read from XML as the degree text: Left is 90, Down 180, Right 270.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum ImageOrientation
    {
        [XmlEnum("0")]
        Up = 0,
        [XmlEnum("90")]
        Left = 90,
        [XmlEnum("270")]
        Right = 270,
        [XmlEnum("180")]
        Down = 180
    }
}
