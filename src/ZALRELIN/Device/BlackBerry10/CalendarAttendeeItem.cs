/*
 * Holds one calendar event attendee (id, name and email) in an AttendeeRecord. It is built either
 * from a parsed BB10EventAttendeeItem, keeping that item's id, or from a name and email for a
 * newly added attendee.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry10
{
    class CalendarAttendeeItem : DataItem<CalendarAttendeeItem.AttendeeRecord>, ICalendarAttendeeItem
    {
        public CalendarAttendeeItem(string name, string email)
        {
            // Random.Next gives a value from 0 to int.MaxValue - 1, seeded from a fresh Guid's
            // hash. Nothing here checks it against ids already in a list.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.Record.name = name;
            this.Record.email = email;
        }

        public CalendarAttendeeItem(BB10EventAttendeeItem attendee)
        {
            this.Record.id = attendee.Id;
            this.Record.name = attendee.Name;
            this.Record.email = attendee.Email;
        }

        public int Id
        {
            get { return this.Record.id; }
        }

        public string Name
        {
            get { return this.Record.name; }
            set { this.Record.name = value; }
        }

        public string Email
        {
            get { return this.Record.email; }
            set { this.Record.email = value; }
        }

        public class AttendeeRecord : DataRecord
        {
            public int id;
            public string name;
            public string email;
        }
    }
}
