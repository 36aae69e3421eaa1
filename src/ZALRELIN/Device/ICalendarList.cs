/*
 * Synchronizable calendar collection; Add returns a new calendar to fill in, and Find looks up an
 * int id.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICalendarList : ICollection<ICalendar>, IMobileListSync, IEnumerable<ICalendar>, System.Collections.IEnumerable, IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        ICalendar Add();
        void RemoveAt(int index);
        ICalendar Find(int id);
        ICalendar this[int index] { get; }
    }
}
