/*
 * Status of a calendar event: tentative 0, confirmed 1, cancelled 2.
 */
namespace ZALRELIN.Device
{
    public enum CalendarEventStatus
    {
        Tentative = 0,
        Confirmed = 1,
        Cancelled = 2,
    }
}
