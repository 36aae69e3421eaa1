/*
 * Root object holding the array of calendar records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class CalendarContent
    {
        public CalendarRecord[] Calendars;
    }
}
