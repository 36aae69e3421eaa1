using System;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// 日历事件节点
    /// </summary>
    [XmlRoot("event")]
    public class CalendarEventNode
    {
        /// <summary>
        /// ID
        /// </summary>
        [XmlAttribute]
        public int id;
        /// <summary>
        /// 同步ID
        /// </summary>
        public string syncid;
        /// <summary>
        /// 修改之前ID，手机中的原始值
        /// </summary>
        [XmlAttribute]
        public int oldid;
        /// <summary>
        /// 名称
        /// </summary>
        public string name;
        /// <summary>
        /// 开始时间（所有时间值是一个相对于纪元起计算的距离，一个纪元的开始将为1970年1月1日星期四。）
        /// </summary>
        public long starttime;
        /// <summary>
        /// 结束时间（所有时间值是一个相对于纪元起计算的距离，一个纪元的开始将为1970年1月1日星期四。） 
        /// </summary>
        public long endtime;
        /// <summary>
        /// 地点
        /// </summary>
        public string place;
        /// <summary>
        /// 描述
        /// </summary>
        public string desc;
        /// <summary>
        /// 时区
        /// </summary>
        public string timezone;
        /// <summary>
        /// 重复发生类型
        /// </summary>
        [XmlIgnore]
        public EventRepeatType repeat;
        /// <summary>
        /// 重复的间隔
        /// </summary>
        [XmlIgnore]
        public int interval;
        /// <summary>
        /// 重复的次数
        /// </summary>
        [XmlIgnore]
        public int repeatcount;
        /// <summary>
        /// 重复的截止时间
        /// </summary>
        [XmlIgnore]
        public DateTime repeatuntiltime;
        /// <summary>
        /// 账户名
        /// </summary>
        public string accountname;
        /// <summary>
        /// 账户类型
        /// </summary>
        public string accounttype;
        /// <summary>
        /// 日历ID
        /// </summary>
        public int calendarid;
        /// <summary>
        /// 日历名称
        /// </summary>
        public string calendarname;
        /// <summary>
        /// 是否全天
        /// </summary>
        public int allday;
        /// <summary>
        /// 是否包含闹钟
        /// </summary>
        public int hasalarm;
        /// <summary>
        /// 状态
        /// </summary>
        public EventStatus status;
        /// <summary>
        /// 可见性
        /// </summary>
        public int visibility;
        /// <summary>
        /// 事件持续时间
        /// </summary>
        public string duration;
        /// <summary>
        /// Serialized as an int, like allday and hasalarm. Repeat, interval, repeat count and the
        /// until time are not serialized and live only in memory, while rrule is sent.
        /// </summary>
        public int transparency;
        /// <summary>
        /// 参与者集合
        /// </summary>
        [XmlArray("attendees")]
        [XmlArrayItem("item")]
        public CalendarAttendeeNode[] attendees;
        /// <summary>
        /// 提示集合
        /// </summary>
        [XmlArray("reminder")]
        [XmlArrayItem("item")]
        public CalendarReminderNode[] reminders;
        /// <summary>
        /// 提示时间集合
        /// </summary>
        [XmlArray("alert")]
        [XmlArrayItem("item")]
        public CalendarAlertTimeNode[] alerts;
        /// <summary>
        /// 重复的规则
        /// </summary>
        public string rrule;
        /// <summary>
        /// 原始的ID
        /// </summary>
        public string originalid;
        /// <summary>
        /// 原始实例时间
        /// </summary>
        public string originalinstancetime;

        /// <summary>
        /// 每周重复 Mon TUE WED等 用','隔开
        /// </summary>
        public string repeatByDay;
    }

    /// <summary>
    /// 日历事件参与者
    /// </summary>
    public class CalendarAttendeeNode : DataSubNode
    {
        /// <summary>
        /// 名称
        /// </summary>
        [XmlAttribute]
        public string name;
        /// <summary>
        /// 电子邮件地址
        /// </summary>
        [XmlAttribute]
        public string email;
    }

    /// <summary>
    /// 日历事件提示
    /// </summary>
    public class CalendarReminderNode : DataSubNode
    {
        /// <summary>
        /// 分钟数
        /// </summary>
        [XmlText]
        public long minutes;
    }

    /// <summary>
    /// 日历事件提示时间
    /// </summary>
    public class CalendarAlertTimeNode : DataSubNode
    {
        /// <summary>
        /// 报警时间
        /// </summary>
        [XmlAttribute]
        public long alarmtime;
    }
}
