/*
 * Calendar reminder given as a minute count, keyed by an int id.
 */
namespace ZALRELIN.Device
{
    public interface ICalendarReminderItem : IDataItem, IIntIdKeyDataItem
    {
        long Minutes { get; set; }
    }
}
