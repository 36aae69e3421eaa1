using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// 查询日历事件节点的响应包
    /// </summary>
    public class CalendarEventResponse : IQResponse
    {
        /// <summary>
        /// 相应包事件节点集合
        /// </summary>
        [XmlElement("event")]
        public CalendarEventNode[] items;
    }
}
