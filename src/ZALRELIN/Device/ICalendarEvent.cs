/*
 * Combines calendar event data with per-item sync and adds no members.
 */
namespace ZALRELIN.Device
{
	public interface ICalendarEvent : ICalendarEventData, IMobileItemSync
	{
	}
}
