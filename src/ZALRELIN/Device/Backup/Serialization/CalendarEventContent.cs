/*
 * Root object holding the array of calendar event records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class CalendarEventContent
    {
        public CalendarEventRecord[] Events;
    }
}
