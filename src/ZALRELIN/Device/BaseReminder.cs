namespace ZALRELIN.Device
{
	public abstract class BaseReminder<T> : DataItem<T>, ICalendarReminderItem where T : BaseReminderRecord, new()
	{
		public int Id
		{
			get { return Record.id; }
		}

		/// <summary>
		/// Minutes is the one value that writes straight through to the record.
		/// </summary>
		public long Minutes
		{
			get { return Record.minutes; }
			set { Record.minutes = value; }
		}
	}
}
