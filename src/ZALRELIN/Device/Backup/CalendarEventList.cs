/*
 * Keeps a calendar manager's events in memory and stores them as a single property-list file,
 * CalendarEvent.list, through the device's file manager. The base list runs OnLoad and OnSave as
 * tasks. Loading replaces the contents with what the file holds, and saving writes every record
 * back. maxId tracks the highest id seen so that Add can hand out new ids.
 */
using System.Collections.Generic;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
	class CalendarEventList : ReadWriteSyncItemList<CalendarEvent, ICalendarEvent>, ICalendarEventList
	{
		private const string CalendarListName = "CalendarEvent.list";
		private CalendarManager owner;
		private int maxId;

		public CalendarEventList(CalendarManager manager)
		{
			this.owner = manager;
		}

		/// <summary>
		/// Changes are accepted only after a successful write, so a failed save leaves them pending
		/// for the next attempt.
		/// </summary>
		protected override bool OnSave(AsyncTask task, object userState)
		{
			CalendarEventContent model = new CalendarEventContent();
			model.Events = this.GetRecords<CalendarEventRecord>();

			bool res = this.owner.device.FileManager.SavePList(CalendarListName, model);
			if (res)
			{
				AcceptChanges();
			}
			return res;
		}

		/// <summary>
		/// When LoadPList returns null the list stays empty, and the load still reports success.
		/// </summary>
		protected override bool OnLoad(AsyncTask task, object userState)
		{
			this.ListClear();
			CalendarEventContent model = this.owner.device.FileManager.LoadPList<CalendarEventContent>(CalendarListName);
			if (model != null)
			{
				foreach (CalendarEventRecord item in model.Events)
				{
					CalendarEvent record = new CalendarEvent(this.owner, item);
					this.ListAdd(record);
					if (record.Id > this.maxId) this.maxId = record.Id;
					// Loaded events are marked unchanged, so only later edits count as changes.
					record.AcceptChanges();
				}
			}
			return true;
		}

		#region ICalendarEventList Members

		/// <summary>
		/// Example: loaded ids 3 and 7 leave maxId at 7, so the first Add gives id 8 and the next
		/// gives 9.
		/// </summary>
		public ICalendarEvent Add()
		{
			CalendarEvent record = new CalendarEvent(this.owner);
			// maxId holds the highest id seen, including loaded events, so a new id is unique.
			record.Id = ++this.maxId;
			this.Add(record);
			return record;
		}

		/// <summary>
		/// Linear scan that returns the first event with the given id, or null when none matches.
		/// </summary>
		public ICalendarEvent Find(int id)
		{
			foreach (ICalendarEvent item in this)
			{
				if (item.Id == id)
				{
					return item;
				}
			}
			return null;
		}

		#endregion

		#region IList<ICalendarEventModel> Members

		void ICalendarEventList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
		ICalendarEvent ICalendarEventList.this[int index]
		{
			get
			{
				return base[index];
			}
		}

		#endregion
	}
}
