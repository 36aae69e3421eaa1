/*
 * Calendar with its owning account name, type and title, keyed by an int id.
 */
namespace ZALRELIN.Device
{
    public interface ICalendarData : IDataItem, IIntIdKeyDataItem
    {
        string AccountName { get; set; }
        string AccountType { get; set; }
        string Title { get; set; }
    }
}
