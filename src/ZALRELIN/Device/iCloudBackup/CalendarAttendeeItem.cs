using System;
using Google.ProtoBuf;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The class represents a attendee of a calendar item.
    /// </summary>
    internal class CalendarAttendeeItem : DataItem<CalendarAttendeeItem.AttendeeRecord>, ICalendarAttendeeItem
    {
        /// <summary>
        /// Both name and email are stored as given, including null; the id is random and fixed for
        /// the item's lifetime, since Id has no setter.
        /// </summary>
        public CalendarAttendeeItem(string name, string email)
        {
            // A GUID hash seeds each Random so attendees created back to back do not share a seed
            // and thus an id.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.Record.name = name;
            this.Record.email = email;
        }

        /// <summary>
        /// Plain public fields hold the attendee data that the Id, Name and Email properties read
        /// and write.
        /// </summary>
        public class AttendeeRecord : DataRecord
        {
            public int id;
            public string name;
            public string email;
        }

        #region ICalendarAttendeeItem
        /// <summary>Gets Id of the attendee item.</summary>
        public int Id
        {
            get
            {
                return this.Record.id;
            }
        }

        /// <summary>Gets and sets name of the attendee item.</summary>
        public string Name
        {
            get
            {
                return this.Record.name;
            }
            set
            {
                this.Record.name = value;
            }
        }
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email. </value>
        public string Email
        {
            get
            {
                return this.Record.email;
            }
            set
            {
                this.Record.email = value;
            }
        }
        #endregion
    }


    /// <summary>
    /// The class represents an iCalendar attendee list.
    /// </summary>
    internal class CalendarAtteneesList : DataItemList<CalendarAttendeeItem, ICalendarAttendeeItem>, ICalendarAttendeeList
    {
        /// <summary>
        /// The class name is spelled as it stands; renaming it changes every place that refers to
        /// it.
        /// </summary>
        public CalendarAtteneesList()
            :base()
        {
        }

        #region ICalendarAttendeeList
        /// <summary>
        /// Appends a new item to the end of the collection.
        /// </summary>
        /// <param name="name">name of the attendee item</param>
        /// <param name="email">email of the attendee item</param>
        /// <returns>The new created item.</returns>
        public ICalendarAttendeeItem Add(string name, string email)
        {
            // The new item is appended to the end and also returned, so the caller can set it up
            // further or read its id.
            CalendarAttendeeItem newItem = new CalendarAttendeeItem(name, email);
            this.Add(newItem);
            return newItem;
        }

        ICalendarAttendeeItem ICalendarAttendeeList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Finds the attendee item with the specified identification.
        /// </summary>
        /// <param name="id">The identification.</param>
        /// <returns>The attendee found with the specified identification; or null for not find.</returns>
        public CalendarAttendeeItem Find(int id)
        {
            // Returns the first match in list order; duplicate ids, which random ids do not rule
            // out, hide every later item.
            foreach (CalendarAttendeeItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the item at specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        void ICalendarAttendeeList.RemoveAt(int index)
        {
            // Index bounds are checked by the base list, not here.
            this.RemoveAt(index);
        }

        /// <summary>
        /// Gets the element with specified index.
        /// </summary>
        ICalendarAttendeeItem ICalendarAttendeeList.this[int index]
        {
            get
            {
                return this[index];
            }
        }
        #endregion

    }
}
