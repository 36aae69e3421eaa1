/*
 * Synchronizable calendar event collection; Add takes no arguments, so callers fill in the
 * returned event, and Find takes its int id.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICalendarEventList : ICollection<ICalendarEvent>, IMobileListSync, IEnumerable<ICalendarEvent>, System.Collections.IEnumerable, IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        ICalendarEvent Add();
        void RemoveAt(int index);
        ICalendarEvent Find(int id);
        ICalendarEvent this[int index] { get; }
    }
}
