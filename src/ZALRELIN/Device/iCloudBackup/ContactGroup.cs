/*
 * Exposes a contact group's fields as properties that read and write a GroupRecord, and works out
 * its member list on demand from the owning ContactManager's contacts. Nothing is cached, so
 * Members reflects the contact list as it is at the moment of the read.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// A contact group. Its members are the manager's contacts that name its id among their groups.
    /// </summary>
    class ContactGroup : DataItem<ContactGroup.GroupRecord>, IContactGroup
    {
        public class GroupRecord : DataRecord
        {
            public int id;
            public string name;
            public string note;
            /// <summary>
            /// Stored on its own and never derived from Members, so the two can disagree.
            /// </summary>
            public int memberCount;
            public string accountName;
            public string accountType;
        }

        /// <summary>
        /// Members scans this manager's Contacts, so a null owner makes reading Members throw a
        /// NullReferenceException.
        /// </summary>
        private ContactManager owner;

        public ContactGroup(ContactManager owner)
        {
            this.owner = owner;
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Name
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        public string Note
        {
            get { return Record.note; }
            set { Record.note = value; }
        }

        public int MemberCount
        {
            get { return Record.memberCount; }
            set { Record.memberCount = value; }
        }

        public IContact[] Members
        {
            get
            {
                List<IContact> members = new List<IContact>();
                // Each read walks every contact once. For example, with three contacts of which
                // two list this Id in Groups, a two-element array comes back in list order.
                foreach (IContact contact in owner.Contacts)
                {
                    if (contact.Groups.Contains(this.Id))
                    {
                        members.Add(contact);
                    }
                }
                // ToArray returns a new array, so changing it leaves the contacts untouched.
                return members.ToArray();
            }
        }

        public string AccountName
        {
            get { return Record.accountName; }
            set { Record.accountName = value; }
        }

        public string AccountType
        {
            get { return Record.accountType; }
            set { Record.accountType = value; }
        }

        /// <summary>
        /// The backup is read only: nothing is saved.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return new DummyAsyncTask(false, callback, userState);
        }
    }
}
