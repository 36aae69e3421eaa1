using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Calendar event; the repeat fields, the reminders and the attendees all belong to the same
    /// record.
    /// </summary>
    public interface ICalendarEventData : IDataItem, IIntIdKeyDataItem, IAccount
    {
        /// <summary>
        /// 事件的唯一且稳定的标识符
        /// </summary>
        string SyncId { get; set; }
        /// <summary>
        /// 主题
        /// </summary>
        string Title { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// 地点
        /// </summary>
        string Place { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        DateTime StartTime { get; set; }
        /// <summary>
        /// 终止时间
        /// </summary>
        DateTime EndTime { get; set; }

        /// <summary>
        /// 重复
        /// </summary>
        CalendarEventRepeatType Repeat { get; set; }
        /// <summary>
        /// 频率
        /// </summary>
        int Interval { get; set; }
        /// <summary>
        /// 截至时间
        /// </summary>
        DateTime RepeatUntilTime { get; set; }
        /// <summary>
        /// 备忘
        /// </summary>
        string Notes { get; set; }
        /// <summary>
        /// 日历ID
        /// </summary>
        int CalendarId { get; set; }
        /// <summary>
        /// 日历名
        /// </summary>
        string CalendarName { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        CalendarEventStatus Status { get; set; }
        /// <summary>
        /// 有提醒
        /// </summary>
        bool HasAlarm { get; set; }
        /// <summary>
        /// 允许查看
        /// </summary>
        CalendarEventVisibility Visibility { get; set; }
        /// <summary>
        /// 时间还有多少时间
        /// </summary>
        TimeSpan Duration { get; set; }
        /// <summary>
        /// 时区
        /// </summary>
        string TimeZone { get; set; }
        /// <summary>
        /// 全天
        /// </summary>
        bool AllDay { get; set; }
        /// <summary>
        /// 参加会议显示
        /// </summary>
        CalendarEventTransparency IsTransparency { get; set; }
        /// <summary>
        /// 提醒列表
        /// </summary>
        ICalendarReminderList Reminders { get; }
        /// <summary>
        /// 参加人列表
        /// </summary>
        ICalendarAttendeeList Attendees { get; }
        /// <summary>
        /// 原始ID
        /// </summary>
        int OriginID { get; }
        /// <summary>
        /// 原始时间
        /// </summary>
        DateTime OriginDate { get; }
        /// <summary>
        /// 重复数
        /// </summary>
        int RepeatCount { get; }
        /// <summary>
        /// 以secend单位的时间
        /// </summary>
        string Sduration { get; set; }
        /// <summary>
        /// 星期重复
        /// </summary>
        string RepeatByDay { get; set; }
    }
}
