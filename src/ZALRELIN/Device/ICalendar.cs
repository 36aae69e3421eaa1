/*
 * Adds per-item sync to calendar data and declares no members of its own.
 */
namespace ZALRELIN.Device
{
	public interface ICalendar : ICalendarData, IMobileItemSync
	{
	}
}
