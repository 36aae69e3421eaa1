/*
 * Attendee collection; Add creates one from a name and email, Find looks up an int id, and the
 * indexer reads by position.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICalendarAttendeeList : ICollection<ICalendarAttendeeItem>, IEnumerable<ICalendarAttendeeItem>, System.Collections.IEnumerable
    {
        ICalendarAttendeeItem Add(string name, string email);
        void RemoveAt(int index);
        ICalendarAttendeeItem Find(int id);
        ICalendarAttendeeItem this[int index] { get; }
    }
}
