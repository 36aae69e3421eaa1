/*
 * Represents a contact group owned by a ContactManager. The id, name, note and account fields live
 * in a GroupRecord, while the member count is kept outside the record. Members is not stored. It
 * is computed on each read by walking the manager's contacts and collecting those whose group
 * entries reference this group's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALRELIN.Device.BlackBerry10
{
    internal class ContactGroup : DataItem<GroupRecord>, IContactGroup, IAccount
    {
        ContactManager owner;
        /// <summary>
        /// Kept outside GroupRecord and set directly. It is not derived from Members, so it can
        /// differ from the computed member list.
        /// </summary>
        Int32 memberCount;

        internal ContactGroup(ContactManager owner)
        {
            this.owner = owner;
        }

        internal ContactGroup(ContactManager owner, String name)
        {
            this.owner = owner;
            this.Record.name = name;
        }

        /// <summary>
        /// Builds a new group through the name constructor, then copies Id, the member count and
        /// the account fields. Setting Id replaces the random id that the new GroupRecord picked
        /// for itself.
        /// </summary>
        public Object Clone()
        {
            return new ContactGroup(owner, Name) { Id = Id, MemberCount = memberCount, AccountName = AccountName, AccountType = AccountType };
        }

        /// <summary>
        /// Each contact is added at most once, because the inner loop breaks on the first matching
        /// entry even if the contact lists this group several times. An empty array is returned
        /// when no contact matches.
        /// </summary>
        public IContact[] Members
        {
            get
            {
                var groupid = Id;
                List<IContact> list = new List<IContact>();
                // Each element of owner.Contacts is cast to Contact by the foreach. An element of
                // any other IContact class throws InvalidCastException.
                foreach (Contact c in owner.Contacts)
                {
                    foreach (IContactGroupProperty p in c.Groups)
                    {
                        if (p.GroupId == groupid)
                        {
                            list.Add(c);
                            break;
                        }
                    }
                }
                return list.ToArray();
            }
        }

        public Int32 Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public String Name
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        public String Note
        {
            get { return Record.note; }
            set { Record.note = value; }
        }

        public String AccountName
        {
            get { return Record.accountname; }
            set { Record.accountname = value; }
        }

        public String AccountType
        {
            get { return Record.accounttype; }
            set { Record.accounttype = value; }
        }

        public Int32 MemberCount
        {
            get { return memberCount; }
            set { memberCount = value; }
        }

        /// <summary>
        /// A backup file is read-only.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }
    }
}
