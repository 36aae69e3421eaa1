/*
 * Storage kinds read from XML as their numbers: Memory "0", SDCard "1", BuiltinCard "2".
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System;
    using System.Xml.Serialization;

    public enum StorageType
    {
        [XmlEnum("0")]
        Memory = 0,
        [XmlEnum("1")]
        SDCard = 1,
        [XmlEnum("2")]
        BuiltinCard = 2
    }
}
