namespace ZALRELIN.Device
{
	/// <summary>
	/// A calendar (account) as a device or a calendar database stores it.
	/// </summary>
	public class BaseCalendarRecord : DataRecord
	{
		public int id;
		public string title;
		public string accountName;
		public string accountType;
	}
}
