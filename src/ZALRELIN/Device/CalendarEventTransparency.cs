/*
 * Busy or free flag of an event; the ct names alias 0 and 1.
 */
namespace ZALRELIN.Device
{
    public enum CalendarEventTransparency
    {
        Busy = 0,
        Free = 1,
        ctOpaque = Busy,
        ctTransparent = Free,
    }
}
