/*
 * Who may see an event; cvDefault is another name for 0.
 */
namespace ZALRELIN.Device
{
    public enum CalendarEventVisibility
    {
        Default = 0,
        cvDefault = Default,
        Confidential = 1,
        Private = 2,
        Public = 3
    }
}
