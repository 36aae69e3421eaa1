/*
 * Keeps a manager's calendars in memory and stores them as one property-list file, Calendar.list,
 * through the device's file manager. OnLoad replaces the contents with the file's records and
 * raises maxId to the highest loaded id. OnSave writes all records back and accepts changes only
 * on success. Add then numbers new calendars after the highest loaded id.
 */
using System.Collections.Generic;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
	class CalendarList : ReadWriteSyncItemList<Calendar, ICalendar>, ICalendarList
	{
		private const string CalendarListName = "Calendar.list";
		private CalendarManager owner;
		private int maxId;

		public CalendarList(CalendarManager manager)
		{
			this.owner = manager;
		}

		protected override bool OnSave(AsyncTask task, object userState)
		{
			CalendarContent model = new CalendarContent();
			model.Calendars = this.GetRecords<CalendarRecord>();
			
			bool res = this.owner.device.FileManager.SavePList(CalendarListName, model);
			if (res)
			{
				this.AcceptChanges();
			}
			return res;
		}

		/// <summary>
		/// A null model from LoadPList leaves the list empty and still reports success. Each loaded
		/// calendar is marked unchanged after it is added.
		/// </summary>
		protected override bool OnLoad(AsyncTask task, object userState)
		{
			this.ListClear();
			CalendarContent model = this.owner.device.FileManager.LoadPList<CalendarContent>(CalendarListName);
			if (model != null)
			{
				foreach (CalendarRecord item in model.Calendars)
				{
					Calendar record = new Calendar(this.owner, item);
					this.ListAdd(record);
					if (record.Id > this.maxId)
					{
						this.maxId = record.Id;
					}
					record.AcceptChanges();
				}
			}
			return true;
		}

		#region ICalendarList Members

		/// <summary>
		/// Example: loaded ids 1, 2 and 5 leave maxId at 5, so Add assigns 6.
		/// </summary>
		public ICalendar Add()
		{
			Calendar record = new Calendar(this.owner);
			// maxId is raised by OnLoad to the highest loaded id, so a new id follows the loaded ones.
			record.Id = ++this.maxId;
			this.Add(record);
			return record;
		}

		/// <summary>
		/// Returns the first calendar with a matching id, or null.
		/// </summary>
		public ICalendar Find(int id)
		{
			foreach (ICalendar item in this)
			{
				if (item.Id == id)
				{
					return item;
				}
			}
			return null;
		}


		#endregion

		#region IList<ICalendarModel> Members

		void ICalendarList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
		ICalendar ICalendarList.this[int index]
		{
			get
			{
				return base[index];
			}
		}

		#endregion
	}
}
