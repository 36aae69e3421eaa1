/*
 * A single call action, added, read from XML as "added" with value 0.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum CallInAction
    {
        [XmlEnum("added")]
        added = 0
    }
}
