/*
 * Mount states whose XML text is the member name: unmounted is 0, mounted 1, shared 2.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum MediaMountState
    {
        [XmlEnum("shared")]
        shared = 2,
        [XmlEnum("mounted")]
        mounted = 1,
        [XmlEnum("unmounted")]
        unmounted = 0
    }
}
