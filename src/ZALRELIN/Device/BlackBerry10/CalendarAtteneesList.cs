using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
	/// <summary>
	/// Attendees of one event. Ids are not checked for duplicates when added.
	/// </summary>
	class CalendarAtteneesList : DataItemList<CalendarAttendeeItem, ICalendarAttendeeItem>, ICalendarAttendeeList
	{
		public CalendarAtteneesList()
		{
		}

        /// <summary>Add a new item</summary>
        /// <param name="name">Specifies the name of the attendee.</param>
        /// <param name="email">Specifies the specifies email of the attendee.</param>
        /// <returns>The ICalendarAttendeeItem new added.</returns>
		public ICalendarAttendeeItem Add(string name, string email)
		{
			// Creates the attendee with a random id and appends it.
			CalendarAttendeeItem caItem = new CalendarAttendeeItem(name, email);
			this.Add(caItem);
			return caItem;
		}

        ICalendarAttendeeItem ICalendarAttendeeList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>Finds a ICalendarAttendeeItem instance with a id of the device.</summary>
        /// <param name="id">The id of the CalendarAttendee.</param>
        /// <returns>A ICalendarAttendeeItem instance if succeeded. Returns null if failed.</returns>
        public CalendarAttendeeItem Find(int id)
        {
            // Returns the first attendee whose id matches, or null.
            foreach (CalendarAttendeeItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }

        /// <summary>Actually deletes a ICalendarAttendeeItem instance, that having been marked as removed.</summary>
        /// <param name="index">Specific index of the calendar attendee item.</param>
        void ICalendarAttendeeList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendarAttendeeItem ICalendarAttendeeList.this[int index]
        {
            get
            {
                return base[index];
            }
        }
	}
}
