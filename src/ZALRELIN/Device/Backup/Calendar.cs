/*
 * Wraps a CalendarRecord as an editable ICalendar owned by a CalendarManager; CalendarList
 * collects these records for saving.
 */
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
	class Calendar : DeviceObject<CalendarRecord>, ICalendar, IAssignable<ICalendar>
	{
		private CalendarManager owner;

		public Calendar(CalendarManager owner, CalendarRecord record)
		{
			this.owner = owner;
			this.Record = record;
		}
		/// <summary>
		/// Used by CalendarList.Add for new calendars; no record is passed in.
		/// </summary>
		public Calendar(CalendarManager owner)
		{
			this.owner = owner;
		}

		#region ICalendarModel Members

		public string AccountName
		{
			get
			{
				return this.Record.AccountName;
			}
			set
			{
				this.Record.AccountName = value;
			}
		}

		public string AccountType
		{
			get
			{
				return this.Record.AccountType;
			}
			set
			{
				this.Record.AccountType = value;
			}
		}

		/// <summary>
		/// The title is stored in the record's Name field.
		/// </summary>
		public string Title
		{
			get
			{
				return this.Record.Name;
			}
			set
			{
				this.Record.Name = value;
			}
		}

		public int Id
		{
			get
			{
				return this.Record.Id;
			}
			set
			{
				this.Record.Id = value;
			}
		}

		#endregion

		#region IAssignable<ICalendarModel> Members

		/// <summary>
		/// Copies all four fields, Id included; a null source leaves this calendar unchanged.
		/// </summary>
		public void Assign(ICalendar source)
		{
			if (source != null)
			{
				this.Id = source.Id;
				this.Title = source.Title;
				this.AccountName = source.AccountName;
				this.AccountType = source.AccountType;
			}
		}

		#endregion

		#region IMobileItemSync Members

		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
		{
			return Save(callback, userState);
		}

		#endregion
	}
}
