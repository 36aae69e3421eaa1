using ZALRELIN.Device.Backup;


namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Reminders of one event. New items are given random ids.
	/// </summary>
	class CalendarReminderList : DataItemList<CalendarReminderItem, ICalendarReminderItem>, ICalendarReminderList
	{
		public CalendarReminderList()
		{
		}

        /// <summary>Add a new item.</summary>
		/// <param name="minutes">Specifies the alarm time (in minutes).</param>
		/// <returns>The ICalendarReminderItem new added.</returns>
		public ICalendarReminderItem Add(long minutes)
		{
			// Creates the item with a random id and no event id, then appends it.
			CalendarReminderItem crItem = new CalendarReminderItem(minutes);
			this.Add(crItem);
			return crItem;
        }

        ICalendarReminderItem ICalendarReminderList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>Finds a ICalendarReminderItem instance with a cId of the device.</summary>
        /// <param name="id">The id of the CalendarReminder.</param>
        /// <returns>A ICalendarReminderItem instance if succeeded. Returns null if failed.</returns>
        public CalendarReminderItem Find(int id)
        {
            // Returns the first item with a matching id, or null. The scan is linear.
            foreach (CalendarReminderItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }

        /// <summary>Actually deletes a ICalendarReminderItem instance, that having been marked as removed.</summary>
        /// <param name="index">Specific index of the calendar reminder.</param>
        void ICalendarReminderList.RemoveAt(int index)
        {
            // Removes the item at once rather than marking it.
            base.RemoveAt(index);
        }

        ICalendarReminderItem ICalendarReminderList.this[int index]
        {
            get { return base[index]; }
        }
	}
}
