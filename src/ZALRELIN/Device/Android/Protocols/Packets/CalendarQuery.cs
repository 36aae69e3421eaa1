/*
 * Calendar counterpart of CalendarEventQuery: a MediaAction plus one CalendarNode, in the calendar
 * namespace, with no paging param.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// 获取日历信息的查询器
    /// </summary>
    public class CalendarQuery : IQQuery
    {
        public CalendarQuery(MediaAction action, CalendarNode node)
            : base("calendar") {
            this.action = action;
            this.item = node;
        }

        /// <summary>
        /// 查询动作类型
        /// </summary>
        public MediaAction action;

        /// <summary>
        /// 日历节点
        /// </summary>
        [XmlElement("calendar")]
        public CalendarNode item;
    }
}
