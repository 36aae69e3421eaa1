/*
 * Keeps the contacts, contact groups, property labels and accounts of a device backup in memory
 * lists, and moves them to and from property-list files through the owner's device FileManager.
 * Each list's OnLoad clears the list and rebuilds it from its file; when the file gives nothing
 * back the list ends up empty and the load still reports success. OnSave turns the items into
 * serialization records and writes them back. The contact and group lists hand out ids one above
 * the highest id seen. A group finds its members by scanning every contact's group entries. The
 * label and account lists hold plain value objects that are looked up by id, type, kind or name.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup
{
    internal class ContactList : ReadWriteSyncItemList<Contact, IContact>, IContactList
    {
        const string ContactListName = "Contacts.list";

        ContactManager owner;
        /// <summary>
        /// Highest id seen so far, from loading or from Add; the next contact takes the number
        /// after it.
        /// </summary>
        int maxId;

        public ContactList(ContactManager owner)
        {
            this.owner = owner;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            ListClear();

            // A null result leaves the list empty after the clear above, and the method still
            // returns true, so a missing file loads as no contacts.
            Serialization.ContactContent dic = owner.Device.FileManager.LoadPList<Serialization.ContactContent>(ContactListName);
            if (dic != null)
            {
                foreach (var record in dic.Contacts)
                {
                    Contact item = new Contact(owner, record);
                    ListAdd(item);
                    // Loaded ids need not be in order. For example, ids 4, 9 and 2 leave maxId at
                    // 9.
                    maxId = Math.Max(maxId, item.Id);
                    item.AcceptChanges();
                }
                return true;
            }

            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            Serialization.ContactContent dic = new Serialization.ContactContent();
            dic.Contacts = GetRecords<Serialization.ContactRecord>();
            
            // AcceptChanges runs only after a successful write; a failed write skips it and the
            // method returns false.
            bool ret = owner.Device.FileManager.SavePList(ContactListName, dic);
            if (ret)
            {
                AcceptChanges();
            }

            return ret;
        }

        public Contact Add()
        {
            Contact item = new Contact(owner);
            // Ids come from a pre-increment, so the first contact added gets 1. Loading raises
            // maxId to the highest loaded id, so a new id does not repeat a loaded one.
            item.Id = ++maxId;
            Add(item);
            
            return item;
        }

        IContact IContactList.Add()
        {
            return Add();
        }

        /// <summary>
        /// Goes through Add(), so the contact gets the next id before its name parts are set.
        /// </summary>
        public IContact Add(string givenName, string middleName, string familyName)
        {
            Contact item = Add();
            item.GivenName = givenName;
            item.MiddleName = middleName;
            item.FamilyName = familyName;
            return item;
        }

        /// <summary>
        /// A linear scan that returns the first item with this id, or null.
        /// </summary>
        public IContact Find(int id)
        {
            foreach (IContact item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first contact in list order that has any phone number
        /// PhoneNumberUtils.compare matches against number, or null if there is none.
        /// </summary>
        public IContact FindByNumber(string number)
        {
            foreach (Contact item in this)
            {
                foreach (IContactNormalProperty phoneInfo in item.PhoneNumbers)
                {
                    if (ZALRELIN.Common.PhoneNumberUtils.compare(phoneInfo.Value, number, false))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        void IContactList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        IContact IContactList.this[int index]
        {
            get { return this[index]; }
        }

    }

    internal class ContactGroupList : ReadWriteSyncItemList<ContactGroup, IContactGroup>, IContactGroupList
    {
        const string GroupListName = "Groups.list";

        ContactManager owner;
        /// <summary>
        /// Uses the same id scheme as the contact list but counts separately, so a group and a
        /// contact can share an id value.
        /// </summary>
        int maxId;

        public ContactGroupList(ContactManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Clears the list before reading, so a reload replaces the contents rather than appending.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            ListClear();

            Serialization.GroupContent dic = owner.Device.FileManager.LoadPList<Serialization.GroupContent>(GroupListName);
            if (dic != null)
            {
                foreach (var record in dic.Groups)
                {
                    ContactGroup item = new ContactGroup(owner, record);
                    ListAdd(item);
                    // Loaded group ids 3 and 5 leave maxId at 5, so the next Add gives 6.
                    maxId = Math.Max(maxId, item.Id);
                    item.AcceptChanges();
                }
                return true;
            }

            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            Serialization.GroupContent dic = new Serialization.GroupContent();
            dic.Groups = GetRecords<Serialization.ContactGroupRecord>();

            bool ret = owner.Device.FileManager.SavePList(GroupListName, dic);
            if (ret)
            {
                AcceptChanges();
            }

            return ret;
        }

        public IContactGroup Add()
        {
            ContactGroup item = new ContactGroup(owner);
            item.Id = ++maxId;
            Add(item);

            return item;
        }

        public IContactGroup Add(string name)
        {
            IContactGroup item = Add();
            item.Name = name;
            return item;
        }

        public IContactGroup Find(int id)
        {
            foreach (var item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// An exact, case-sensitive name match, unlike the account and label name lookups, which
        /// ignore case.
        /// </summary>
        public IContactGroup Find(string name)
        {
            foreach (var item in this)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        void IContactGroupList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        IContactGroup IContactGroupList.this[int index]
        {
            get { return this[index]; }
        }

    }

    internal class ContactGroup : DeviceObject<Serialization.ContactGroupRecord>, IContactGroup
    {
        ContactManager owner;
        /// <summary>
        /// Stored as callers set it and not derived from Members, so the two values can differ.
        /// </summary>
        int memberCount;

        public ContactGroup(ContactManager owner)
        {
            this.owner = owner;
        }

        public ContactGroup(ContactManager owner, Serialization.ContactGroupRecord record)
            : this(owner)
        {
            Record = record;
        }

        public string Name
        {
            get { return Record.Name; }
            set { Record.Name = value; }
        }

        public string Note
        {
            get { return Record.Note; }
            set { Record.Note = value; }
        }

        public int MemberCount
        {
            get { return memberCount; }
            set { memberCount = value; }
        }

        /// <summary>
        /// Built fresh on each read by scanning every contact in the owner's list and each of its
        /// group entries.
        /// </summary>
        public IContact[] Members
        {
            get
            {
                int id = this.Id;
                List<IContact> list = new List<IContact>();
                foreach (Contact item in owner.Contacts)
                {
                    foreach (IContactGroupProperty groupInfo in item.Groups)
                    {
                        if (groupInfo.GroupId == id)
                        {
                            list.Add(item);
                            // The break stops at the first matching entry, so a contact that lists
                            // the same group twice still appears once.
                            break;
                        }
                    }
                }

                return list.ToArray();
            }
        }

        public int Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }

        public string AccountName
        {
            get { return Record.AccountName; }
            set { Record.AccountName = value; }
        }

        public string AccountType
        {
            get { return Record.AccountType; }
            set { Record.AccountType = value; }
        }

        /// <summary>
        /// The explicit interface form forwards to the inherited Save and returns its task.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
        {
            return Save(callback, userState);
        }
    }

    internal class ContactPropertyLabelList : ReadWriteSyncList<IContactPropertyLabel>, IContactPropertyLabelList
    {
        const string LabelListName = "Labels.list";

        ContactManager owner;

        public ContactPropertyLabelList(ContactManager owner)
        {
            this.owner = owner;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Existing entries are removed first, so a second load replaces the labels.
            Clear();

            // Uses the non-generic LoadPList with the type passed in, so the result has to be
            // cast. As in the other lists, a null result loads as no labels.
            Serialization.LabelContent dic = (Serialization.LabelContent)owner.Device.FileManager.LoadPList(LabelListName, typeof(Serialization.LabelContent));

            if (dic != null)
            {
                foreach (var info in dic.Labels)
                {
                    ContactPropertyLabel item = new ContactPropertyLabel(info.Id, info.LabelName, info.Name, info.LabelType, info.Kind);
                    Add(item);
                }

                return true;
            }
            return true;
        }

        /// <summary>
        /// Copies each label's five fields into a record. Unlike the contact and group lists, no
        /// AcceptChanges follows, and the write result is returned directly.
        /// </summary>
        protected override bool OnSave(AsyncTask task, object userState)
        {
            Serialization.LabelContent dic = new Serialization.LabelContent();

            List<Serialization.ContactPropertyLabelRecord> list = new List<Serialization.ContactPropertyLabelRecord>();
            foreach (var item in this)
            {
                Serialization.ContactPropertyLabelRecord info = new Serialization.ContactPropertyLabelRecord();
                info.Id = item.Id;
                info.Name = item.Name;
                info.LabelName = item.LabelName;
                info.LabelType = item.LabelType;
                info.Kind = item.Kind;
                list.Add(info);
            }

            dic.Labels = list.ToArray();

            return owner.Device.FileManager.SavePList(LabelListName, dic);
        }

        public IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType type, PropertyLabelKind kind)
        {
            ContactPropertyLabel label = new ContactPropertyLabel(id, labelName, dispName, type, kind);
            Add(label);
            return label;
        }

        /// <summary>
        /// Requires LabelType to equal type exactly, while the name lookup below needs only a
        /// shared bit.
        /// </summary>
        public IContactPropertyLabel Find(int id, PropertyLabelType type)
        {
            foreach (var item in this)
            {
                if (item.Id == id && item.LabelType == type)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// A string that parses as an integer is treated as an id, so "3" goes to Find(3, type).
        /// Any other string is matched by label name across both the User and System kinds.
        /// </summary>
        public IContactPropertyLabel Find(string idName, PropertyLabelType type)
        {
            int id;
            if (Int32.TryParse(idName, out id))
            {
                return Find(id, type);
            }
            return Find(idName, type, PropertyLabelKind.User | PropertyLabelKind.System);
        }

        public IContactPropertyLabel Find(string name, PropertyLabelType type, PropertyLabelKind kind)
        {
            foreach (var item in this)
            {
                // Bitwise tests: an item passes when its type shares any bit with type and its
                // kind shares any bit with kind. Its label name must then match, ignoring case.
                if ((item.LabelType & type) != 0 && (item.Kind & kind) != 0)
                {
                    if (String.Compare(name, item.LabelName, true) == 0)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps items whose LabelType includes every bit of type, and drops an item whose display
        /// name equals the one added last. Only neighbours collapse: the names Home, Home, Work,
        /// Home give Home, Work, Home. Because lastLabel starts empty, an item with an empty name
        /// is dropped when it comes before any named one.
        /// </summary>
        public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
        {
            List<IContactPropertyLabel> list = new List<IContactPropertyLabel>();
            String lastLabel = String.Empty;

            foreach (var item in this)
            {
                if ((item.LabelType & type) == type)
                {
                    if (item.Name != lastLabel)
                    {
                        lastLabel = item.Name;
                        list.Add(item);
                    }
                }
            }

            return list.ToArray();
        }

        IContactPropertyLabel IContactPropertyLabelList.this[int index]
        {
            get { return this[index]; }
        }
    }

    /// <summary>
    /// Every value is fixed in the constructor and exposed read-only; ToString shows the display
    /// name.
    /// </summary>
    internal class ContactPropertyLabel : IContactPropertyLabel
    {
        int id;
        string labelName;
        string dispName;
        PropertyLabelType labelType;
        PropertyLabelKind kind;

        public ContactPropertyLabel(int id, string labelName, string dispName, 
            PropertyLabelType labelType, PropertyLabelKind kind)
        {
            this.id = id;
            this.labelName = labelName;
            this.dispName = dispName;
            this.labelType = labelType;
            this.kind = kind;
        }

        public override string ToString()
        {
            return dispName;
        }

        public int Id
        {
            get { return id; }
        }

        public string Name
        {
            get { return dispName; }
        }

        public string LabelName
        {
            get { return labelName; }
        }

        public PropertyLabelType LabelType
        {
            get { return labelType; }
        }

        public PropertyLabelKind Kind
        {
            get { return kind; }
        }
    }

    internal class ContactAccountList : ReadWriteSyncList<IContactAccount>, IContactAccountList
    {
        const string AccountListName = "Accounts.list";

        ContactManager owner;

        internal ContactAccountList(ContactManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Existing entries are removed first, so repeated loads replace the accounts.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            Clear();

            Serialization.AccountContent dic = owner.Device.FileManager.LoadPList<Serialization.AccountContent>(AccountListName);
            if (dic != null)
            {
                foreach (var info in dic.Accounts)
                {
                    ContactAccount item = new ContactAccount(info.Name, info.Type, info.Kind, info.CanAdd);
                    Add(item);
                }

                return true;
            }

            return true;
        }

        /// <summary>
        /// Each record carries Name, Type, Kind and CanAdd; the Sync value is not among them.
        /// </summary>
        protected override bool OnSave(AsyncTask task, object userState)
        {
            Serialization.AccountContent dic = new Serialization.AccountContent();

            List<Serialization.ContactAccountRecord> list = new List<Serialization.ContactAccountRecord>();
            foreach (var item in this)
            {
                Serialization.ContactAccountRecord info = new Serialization.ContactAccountRecord();
                info.Name = item.Name;
                info.Type = item.Type;
                info.Kind = item.Kind;
                info.CanAdd = item.CanAdd;
                list.Add(info);
            }

            dic.Accounts = list.ToArray();

            return owner.Device.FileManager.SavePList(AccountListName, dic);
        }

        /// <summary>
        /// Adds an account with every field at its default; the Add(string) overload then sets only
        /// the name.
        /// </summary>
        public ContactAccount Add()
        {
            ContactAccount item = new ContactAccount();
            Add(item);
            return item;
        }

        IContactAccount IContactAccountList.Add()
        {
            return Add();
        }

        public IContactAccount Add(string name)
        {
            ContactAccount item = Add();
            item.Name = name;
            return item;
        }

        /// <summary>
        /// Returns the first account whose name equals accountName, ignoring case, or null.
        /// </summary>
        public IContactAccount Find(string accountName)
        {
            foreach (IContactAccount item in this)
            {
                if (String.Compare(item.Name, accountName, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        void IContactAccountList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IContactAccount IContactAccountList.this[int index]
        {
            get { return this[index]; }
        }
    }

    internal class ContactAccount : IContactAccount
    {
        protected string name;
        protected string type;
        protected int sync;
        protected AccountKind kind;
        protected bool canAdd;

        public ContactAccount() { }

        public ContactAccount(string name, string type, AccountKind kind, bool canAdd)
        {
            this.name = name;
            this.type = type;
            this.kind = kind;
            this.canAdd = canAdd;
        }

        #region IAssignable<IContactAccount> Members

        /// <summary>
        /// Copies the four fields that the record also carries and leaves this account's Sync
        /// unchanged.
        /// </summary>
        public void Assign(IContactAccount source)
        {
            IContactAccount item = (IContactAccount)source;
            name = item.Name;
            type = item.Type;
            kind = item.Kind;
            canAdd = item.CanAdd;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies all five fields. They are strings, an enum, an int and a bool, so
        /// the clone shares no mutable state with this account.
        /// </summary>
        public virtual object Clone()
        {
            ContactAccount clone = (ContactAccount)MemberwiseClone();
            return clone;
        }

        #endregion

        #region IContactAccount Members

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public AccountKind Kind
        {
            get { return kind; }
            set { kind = value; }
        }

        public int Sync
        {
            get { return sync; }
            set { sync = value; }
        }

        public bool CanAdd
        {
            get { return canAdd; }
            set { canAdd = value; }
        }

        #endregion
    }
}
