/*
 * Reminder collection; Add takes a minute count, Find an int id, and the indexer a position.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICalendarReminderList : ICollection<ICalendarReminderItem>, IEnumerable<ICalendarReminderItem>, System.Collections.IEnumerable
    {
        ICalendarReminderItem Add(long minutes);
        void RemoveAt(int index);
        ICalendarReminderItem Find(int id);
        ICalendarReminderItem this[int index] { get; }
    }
}
