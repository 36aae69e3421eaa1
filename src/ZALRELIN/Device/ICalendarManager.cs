/*
 * Calendar manager exposing the calendar list and the event list.
 */
namespace ZALRELIN.Device
{
    public interface ICalendarManager : IMobileSync, IMobilePrepareSaveSync, IMobileReadSync, IMobileWriteSync
    {
        ICalendarList Calendars { get; }
        ICalendarEventList Events { get; }
    }
}
