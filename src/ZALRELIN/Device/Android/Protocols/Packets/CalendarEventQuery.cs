/*
 * Request payload pairing a MediaAction with one calendar event, written in the event namespace
 * with the event as an event child element.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// 查询日历事件节点的请求包
    /// </summary>
    public class CalendarEventQuery : IQQuery
    {
        /// <summary>
        /// No paging param is set, and node is stored as given without a check.
        /// </summary>
        public CalendarEventQuery(MediaAction action, CalendarEventNode node)
            : base("event") {
            this.action = action;
            this.item = node;
        }

        /// <summary>
        /// 请求动作类型即：Delete、Add等：MediaAction 枚举
        /// </summary>
        public MediaAction action;

        /// <summary>
        /// 请求节点
        /// </summary>
        [XmlElement("event")]
        public CalendarEventNode item;
    }
}
