/*
 * A group keeps its fields in a GroupRecord, and the properties read and write that record
 * directly. Members are kept as contact ids in string form. The Members property looks up each id
 * in the owner manager's contact list at call time, so it shows whichever contacts are loaded at
 * that moment.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A group of the backup's address book; its members are the ids of its contacts.
    /// </summary>
    internal class ContactGroup : DeviceObject<ContactGroup.GroupRecord>, IContactGroup
    {
        internal class GroupRecord : DataRecord
        {
            public int id;
            /// <summary>
            /// The key of the address-book row this group came from.
            /// </summary>
            public string KeyModify;
            public string name;
            public string note;
            public int accountId;
            public string accountName;
            public string accountType;
            public int memberCount;
            public List<string> members = new List<string>();

            public override object Clone()
            {
                // Cloning gives the copy its own members list, so adding or removing ids on one
                // copy leaves the other unchanged.
                GroupRecord record = (GroupRecord)base.Clone();
                record.members = new List<string>(members);
                return record;
            }
        }

        private ContactManager owner;

        public ContactGroup(ContactManager owner)
        {
            this.owner = owner;
        }

        public ContactGroup(ContactManager owner, string name)
            : this(owner)
        {
            Record.name = name;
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

        public int AccountId
        {
            get { return Record.accountId; }
            set { Record.accountId = value; }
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
        /// MemberCount is a stored value that is set separately and is never recomputed from the
        /// members list.
        /// </summary>
        public int MemberCount
        {
            get { return Record.memberCount; }
            set { Record.memberCount = value; }
        }

        /// <summary>
        /// The loaded contacts whose ids the group lists.
        /// </summary>
        public IContact[] Members
        {
            get
            {
                List<IContact> members = new List<IContact>();
                foreach (string id in Record.members)
                {
                    // int.Parse throws on an id that is not numeric. Ids with no loaded contact
                    // are skipped. Example: members "3" and "9" with only contact 3 loaded give
                    // one contact, while MemberCount can still read 2.
                    Contact contact = owner.Contacts.Find(int.Parse(id));
                    if (contact != null)
                    {
                        members.Add(contact);
                    }
                }
                return members.ToArray();
            }
        }
    }
}
