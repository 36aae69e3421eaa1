using System.ComponentModel;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// 代表日历更改信息的响应包
    /// </summary>
    public class CalendarResponse : IQResponse
    {
        /// <summary>
        /// 相应包日历节点集合
        /// </summary>
        [XmlElement("calendar")]
        public CalendarNode[] items;
    }

    /// <summary>
    /// 日历节点
    /// </summary>
    public class CalendarNode
    {
        /// <summary>
        /// 日历ID
        /// </summary>
        [XmlAttribute]
        public int id;
        /// <summary>
        /// 之前的ID
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int oldid;
        /// <summary>
        /// 日历名称
        /// </summary>
        public string calendarname;
        /// <summary>
        /// 账户名
        /// </summary>
        public string accountname;
        /// <summary>
        /// 账户类型
        /// </summary>
        public string accounttype;
        /// <summary>
        /// Double underscores in the names below form the element names as written. The string
        /// defaults are sent when the caller sets nothing.
        /// </summary>
        public string ca__name;
        public string owner__account;
        /// <summary>
        /// A new node sends visible as "1", access level as "700" and both permission flags as "1"
        /// unless changed.
        /// </summary>
        public string visible = "1";
        public string calendar__access__level = "700";
        public string can__modify__timezone = "1";
        public string can__organizer__respond = "1";
        public string sync__events = "1";
    }
}
