/*
 * Wraps one calendar read from a BlackBerry 10 backup as an ICalendar. The internal constructor
 * copies the account name, account type, id and title of a BB10CalendarItem into the shared
 * record. Assign copies only the id and title from another ICalendar.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
	class Calendar : BaseCalendar<BaseCalendarRecord>, ICalendar, IMobileAssignable<ICalendar>
	{
		private CalendarManager owner;
		private bool isLocal;
		private bool isReminder;

		public Calendar(CalendarManager owner)
		{
			this.owner = owner;
		}

		internal Calendar(CalendarManager owner, BB10CalendarItem calendarItem)
			: this(owner)
		{
			this.ParseCalendar(calendarItem);
		}

		private void ParseCalendar(BB10CalendarItem bbRecord)
		{
			this.Record.accountName = bbRecord.AccountName;
			this.Record.accountType = bbRecord.AccountType;
			this.Record.id = bbRecord.Id;
			this.Record.title = bbRecord.Title;
		}

		public bool IsLocal
		{
			get { return this.isLocal; }
			set { this.isLocal = value; }
		}

		public bool IsReminder
		{
			get { return this.isReminder; }
			set { this.isReminder = value; }
		}

		#region IMobileItemSync 成员

		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region IMobileAssignable 成员

		/// <summary>
		/// A null source leaves this calendar unchanged. Only Id and Title are copied, so the
		/// account fields and the IsLocal and IsReminder flags keep their current values.
		/// </summary>
		public void Assign(ICalendar source)
		{
			if (source != null)
			{
				this.Id = source.Id;
				this.Title = source.Title;
			}
		}

		#endregion
	}
}
