/*
 * Media operation codes written as a mix of decimal and hex literals; together they fill every
 * value from 1 to 27 except 3.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;

    public enum MediaAction
    {
        app2sd = 10,
        /// <summary>
        /// batch is 0x1b = 27, the largest value, so 0x1c = 28 is the next free number above it;
        /// only none carries XmlEnum text.
        /// </summary>
        batch = 0x1b,
        bootapp = 0x10,
        browser = 0x15,
        browserhistory = 0x11,
        cacheapp = 0x12,
        clearappdata = 15,
        exist = 9,
        hangup = 12,
        add = 1,
        killprocess = 20,
        length = 5,
        prop = 8,
        process = 0x13,
        read = 7,
        remove = 2,
        revert = 0x16,
        root = 11,
        runningapp = 0x1a,
        screen = 0x19,
        smsapp = 14,
        stopwipedata = 0x18,
        sync = 6,
        thumbnail = 13,
        update = 4,
        wipedata = 0x17,
        [XmlEnum("")]
        none = 0
    }
}
