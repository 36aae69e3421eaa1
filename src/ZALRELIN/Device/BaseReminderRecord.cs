namespace ZALRELIN.Device
{
	/// <summary>
	/// A reminder of a calendar event: minutes before the event.
	/// </summary>
	public class BaseReminderRecord : DataRecord
	{
		public int id;
		public int calendarEventId;
		public long minutes;
	}
}
