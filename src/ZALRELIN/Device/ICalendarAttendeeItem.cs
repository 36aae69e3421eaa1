/*
 * Calendar attendee with a name and email, keyed by an int id.
 */
namespace ZALRELIN.Device
{
    public interface ICalendarAttendeeItem : IDataItem, IIntIdKeyDataItem
    {
        string Name { get; set; }
        string Email { get; set; }
    }
}
