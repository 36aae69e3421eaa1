using System;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The class represents a calendar reminder item.
    /// </summary>
    internal class CalendarReminderItem : BaseReminder<BaseReminderRecord>, IAssignable<ICalendarReminderItem>
    {
        /// <summary>
        /// Creates a reminder with a fresh random id; the id is not checked against ids already in
        /// any list, so Find may match an earlier item if two ids collide.
        /// </summary>
        public CalendarReminderItem(long minutes)
        {
            // Seeding from a new GUID's hash keeps reminders created in quick succession from
            // getting the same id, which a time-based seed could give.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.Record.minutes = minutes;
        }
        /// <summary>
        /// Assigns the specified source.
        /// </summary>
        /// <param name="source">The source to be assigned.</param>
        public void Assign(ICalendarReminderItem source)
        {
            // A null source is ignored and leaves the current minutes unchanged; only the minutes
            // are copied, never the id.
            if (source != null)
            {
                this.Minutes = source.Minutes;
            }
        }
    }

    /// <summary>
    /// The class represents a collection of calendar reminder.
    /// </summary>
    internal class CalendarReminderList : DataItemList<CalendarReminderItem, ICalendarReminderItem>, ICalendarReminderList
    {
        public CalendarReminderList()
            : base()
        {
        }

        /// <summary>
        /// Adds a new item.
        /// </summary>
        /// <param name="minutes">The reminder time in minutes.</param>
        /// <returns>The new created item.</returns>
        public ICalendarReminderItem Add(long minutes)
        {
            CalendarReminderItem newItem = new CalendarReminderItem(minutes);
            this.Add(newItem);
            return newItem;
        }

        ICalendarReminderItem ICalendarReminderList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Linear search that returns the first item with the id, or null when none matches or the
        /// list is empty.
        /// </summary>
        public CalendarReminderItem Find(int id)
        {
            foreach (CalendarReminderItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        void ICalendarReminderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendarReminderItem ICalendarReminderList.this[int index]
        {
            get
            {
                return base[index];
            }
        }

    }
}
