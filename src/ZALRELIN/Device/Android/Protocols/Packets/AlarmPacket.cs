/*
 * Field-per-element shape of an alarm entry, read and written under the root element alarm.
 */
using System.Xml.Serialization ;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    [XmlRoot("alarm")]
    public class AlarmPacket
    {
        public int id;
        public long time;
        public bool enable;
        public bool vibrate;
        public string label;
        public AlarmRepeatType repeat ;
    }
}
