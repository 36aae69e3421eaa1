namespace ZALRELIN.Device
{
	/// <summary>
	/// A calendar item over its record.
	/// </summary>
	public abstract class BaseCalendar<T> : DataItem<T>, ICalendarData where T : BaseCalendarRecord, new()
	{
		/// <summary>
		/// Every property reads and writes Record directly. The item keeps no copy, so changes land
		/// in the record at once.
		/// </summary>
		public int Id
		{
			get { return Record.id; }
			set { Record.id = value; }
		}

		public string Title
		{
			get { return Record.title; }
			set { Record.title = value; }
		}

		public string AccountName
		{
			get { return Record.accountName; }
			set { Record.accountName = value; }
		}

		public string AccountType
		{
			get { return Record.accountType; }
			set { Record.accountType = value; }
		}
	}
}
