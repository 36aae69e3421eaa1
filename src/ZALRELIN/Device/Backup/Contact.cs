/*
 * Wraps a ContactRecord as an editable contact whose multi-valued fields, such as phones, emails,
 * addresses and groups, are change-tracked lists of property objects. The constructor turns each
 * record array into a list and loads its items as unchanged. The Record getter turns the lists
 * back into arrays on every read, and every scalar property goes through that getter. The nested
 * list classes form a generic ladder from PropertyList to NamedPropertyList to NormalPropertyList,
 * each adding Add overloads that fill one more field. Each property class is a thin view over one
 * record entry; group entries also hold their contact so they can look up a group name through its
 * manager.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// A contact in the backup archive. Its properties are change-tracked lists built from the
    /// record's arrays; reading Record writes the lists back into the arrays, so the record saved
    /// into Contacts.list always matches what the contact holds.
    /// </summary>
    internal class Contact : DeviceObject<ContactRecord>, IContact
    {
        /// <summary>
        /// The manager whose Groups list gives names to GroupProperty items; they reach it through
        /// the Owner property.
        /// </summary>
        private ContactManager owner;
        /// <summary>
        /// The Record getter also tests groups, which is null only until the constructor has built
        /// the lists.
        /// </summary>
        private GroupPropertyList groups;
        private NormalPropertyList emails;
        private NormalPropertyList phoneNumbers;
        private IMPropertyList imAddresses;
        private AddressPropertyList addresses;
        private OrganizationPropertyList organizations;
        private NormalPropertyList websites;
        private StringPropertyList nickNames;
        private StringPropertyList notes;
        private NormalPropertyList sips;
        private DatePropertyList dates;

        /// <summary>
        /// Starts from a new record; PropertyList accepts a null array and yields an empty list, so
        /// this works whether the new record's arrays are null or filled.
        /// </summary>
        public Contact(ContactManager owner)
            : this(owner, new ContactRecord())
        {
        }

        /// <summary>
        /// The record is adopted as it is; its property arrays become the contact's lists.
        /// </summary>
        public Contact(ContactManager owner, ContactRecord record)
        {
            this.owner = owner;
            // Record is set before any list exists, and the Record getter's null test on groups
            // keeps a read of Record during this window from touching the unbuilt lists.
            Record = record;
            // The group list gets this contact so that each group item can later reach the
            // manager; the other lists need only their arrays.
            groups = new GroupPropertyList(this, record.Groups);
            emails = new NormalPropertyList(record.Emails);
            phoneNumbers = new NormalPropertyList(record.PhoneNumbers);
            imAddresses = new IMPropertyList(record.IMAddresses);
            addresses = new AddressPropertyList(record.Addresses);
            organizations = new OrganizationPropertyList(record.Organizations);
            websites = new NormalPropertyList(record.Websites);
            nickNames = new StringPropertyList(record.NickNames);
            notes = new StringPropertyList(record.Notes);
            sips = new NormalPropertyList(record.Sips);
            dates = new DatePropertyList(record.Dates);
        }

        public override ContactRecord Record
        {
            get
            {
                // The base record is updated in place and returned, so every caller gets the same
                // object with fresh arrays.
                ContactRecord record = base.Record;
                if (groups != null)
                {
                    // Each array is rebuilt from its list's current items, so adds and removals
                    // made through the lists show up here; a list edit made after this read
                    // reaches the arrays only at the next read of Record.
                    record.Groups = groups.GetRecords<ContactRecord.GroupPropertyRecord>();
                    record.Emails = emails.GetRecords<ContactRecord.NormalPropertyRecord>();
                    record.PhoneNumbers = phoneNumbers.GetRecords<ContactRecord.NormalPropertyRecord>();
                    record.IMAddresses = imAddresses.GetRecords<ContactRecord.IMAddressPropertyRecord>();
                    record.Addresses = addresses.GetRecords<ContactRecord.AddressPropertyRecord>();
                    record.Organizations = organizations.GetRecords<ContactRecord.OrganizationPropertyRecord>();
                    record.Websites = websites.GetRecords<ContactRecord.NormalPropertyRecord>();
                    record.NickNames = nickNames.GetRecords<ContactRecord.StringPropertyRecord>();
                    record.Notes = notes.GetRecords<ContactRecord.StringPropertyRecord>();
                    record.Sips = sips.GetRecords<ContactRecord.NormalPropertyRecord>();
                    record.Dates = dates.GetRecords<ContactRecord.DatePropertyRecord>();
                }
                return record;
            }
        }

        internal ContactManager Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Id and the scalar properties below pass straight through to the record; each access
        /// calls the Record getter and so also rewrites all eleven property arrays.
        /// </summary>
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

        public string GivenName
        {
            get { return Record.GivenName; }
            set { Record.GivenName = value; }
        }

        public string MiddleName
        {
            get { return Record.MiddleName; }
            set { Record.MiddleName = value; }
        }

        public string FamilyName
        {
            get { return Record.FamilyName; }
            set { Record.FamilyName = value; }
        }

        public string FullName
        {
            get { return Record.FullName; }
            set { Record.FullName = value; }
        }

        public string FormalName
        {
            get { return Record.FormalName; }
            set { Record.FormalName = value; }
        }

        public byte[] PictureData
        {
            get { return Record.PictureData; }
            set { Record.PictureData = value; }
        }

        public string Picture
        {
            get { return Record.Picture; }
            set { Record.Picture = value; }
        }

        public string RingTone
        {
            get { return Record.RingTone; }
            set { Record.RingTone = value; }
        }

        /// <summary>
        /// Nothing in this class sets CreateTime or ModifiedTime on its own; callers keep them
        /// current.
        /// </summary>
        public DateTime CreateTime
        {
            get { return Record.CreateTime; }
            set { Record.CreateTime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.ModifiedTime; }
            set { Record.ModifiedTime = value; }
        }

        public string Prefix
        {
            get { return Record.Prefix; }
            set { Record.Prefix = value; }
        }

        public string Suffix
        {
            get { return Record.Suffix; }
            set { Record.Suffix = value; }
        }

        public string GivenPronunciation
        {
            get { return Record.GivenPronunciation; }
            set { Record.GivenPronunciation = value; }
        }

        public string FamilyPronunciation
        {
            get { return Record.FamilyPronunciation; }
            set { Record.FamilyPronunciation = value; }
        }

        public string MiddlePronunciation
        {
            get { return Record.MiddlePronunciation; }
            set { Record.MiddlePronunciation = value; }
        }

        public bool Favorited
        {
            get { return Record.Favorited; }
            set { Record.Favorited = value; }
        }

        /// <summary>
        /// These properties hand out the live lists, so edits made through them reach the record at
        /// its next read.
        /// </summary>
        public IContactGroupPropertyList Groups
        {
            get { return groups; }
        }

        public IContactNormalPropertyList PhoneNumbers
        {
            get { return phoneNumbers; }
        }

        public IContactNormalPropertyList Emails
        {
            get { return emails; }
        }

        public IContactIMPropertyList IMAddresses
        {
            get { return imAddresses; }
        }

        public IContactAddressPropertyList Addresses
        {
            get { return addresses; }
        }

        public IContactOrganizationPropertyList Organizations
        {
            get { return organizations; }
        }

        public IContactNormalPropertyList Websites
        {
            get { return websites; }
        }

        public IContactStringPropertyList NickNames
        {
            get { return nickNames; }
        }

        public IContactStringPropertyList Notes
        {
            get { return notes; }
        }

        public IContactDatePropertyList Dates
        {
            get { return dates; }
        }

        public IContactNormalPropertyList Sips
        {
            get { return sips; }
        }

        #region Property lists

        /// <summary>
        /// A property list filled from stored records; the loaded items start unchanged.
        /// </summary>
        internal class PropertyList<T, TI, R> : DataItemList<T, TI>, IContactPropertyList<TI>
            where T : Property<R>, TI, new() where TI : class, IContactProperty where R : ContactRecord.PropertyRecord, new()
        {
            /// <summary>
            /// Items are added with ListAdd, not with the Add that the public overloads use, and
            /// each item is given the record object taken from the array.
            /// </summary>
            public PropertyList(R[] records)
            {
                if (records != null)
                {
                    foreach (R record in records)
                    {
                        T item = new T();
                        item.Record = record;
                        ListAdd(item);
                        item.AcceptChanges();
                    }
                }
            }

            /// <summary>
            /// A new item goes through Add, not ListAdd, and is not marked unchanged afterwards. No
            /// Id is assigned here.
            /// </summary>
            public T Add()
            {
                T item = new T();
                Add(item);
                return item;
            }

            /// <summary>
            /// The explicit interface members forward to the typed Add and to the base list's Find,
            /// returning the item as TI.
            /// </summary>
            TI IContactPropertyList<TI>.Add()
            {
                return Add();
            }

            TI IContactPropertyList<TI>.Find(int id)
            {
                return Find(id);
            }
        }

        /// <summary>
        /// A label id is kept as its decimal text in Name, as the label list's Find reads it.
        /// </summary>
        internal class NamedPropertyList<T, TI, R> : PropertyList<T, TI, R>, INamedPropertyList<TI>
            where T : NamedProperty<R>, TI, new() where TI : class, INamedProperty where R : ContactRecord.NamedPropertyRecord, new()
        {
            public NamedPropertyList(R[] records)
                : base(records)
            {
            }

            /// <summary>
            /// Only Name is set; the item is already in the list when it is returned.
            /// </summary>
            public TI Add(string name)
            {
                T item = Add();
                item.Name = name;
                return item;
            }

            /// <summary>
            /// For example, Add(3) stores Name "3", the same as Add("3").
            /// </summary>
            public TI Add(int labelId)
            {
                return Add(labelId.ToString());
            }
        }

        internal class NormalPropertyList<T, TI, R> : NamedPropertyList<T, TI, R>, IContactNormalPropertyList<TI>
            where T : NormalProperty<R>, TI, new() where TI : class, IContactNormalProperty where R : ContactRecord.NormalPropertyRecord, new()
        {
            public NormalPropertyList(R[] records)
                : base(records)
            {
            }

            /// <summary>
            /// Builds on Add(name), so the item is already in the list before Value is set.
            /// </summary>
            public TI Add(string name, string value)
            {
                TI item = Add(name);
                item.Value = value;
                return item;
            }

            /// <summary>
            /// For example, Add(2, "abc") gives an item with Name "2" and Value "abc".
            /// </summary>
            public TI Add(int labelId, string value)
            {
                return Add(labelId.ToString(), value);
            }
        }

        /// <summary>
        /// Closes the generic list over plain NormalProperty; the contact uses it for emails, phone
        /// numbers, websites and sips.
        /// </summary>
        internal class NormalPropertyList : NormalPropertyList<NormalProperty, IContactNormalProperty, ContactRecord.NormalPropertyRecord>, IContactNormalPropertyList
        {
            public NormalPropertyList(ContactRecord.NormalPropertyRecord[] records)
                : base(records)
            {
            }
        }

        /// <summary>
        /// The inherited Add overloads do not set ServiceProvider; set it on the returned
        /// IContactIMProperty.
        /// </summary>
        internal class IMPropertyList : NormalPropertyList<IMProperty, IContactIMProperty, ContactRecord.IMAddressPropertyRecord>, IContactIMPropertyList
        {
            public IMPropertyList(ContactRecord.IMAddressPropertyRecord[] records)
                : base(records)
            {
            }
        }

        /// <summary>
        /// Addresses only get a label through the inherited Add overloads; each address field is
        /// set on the returned item.
        /// </summary>
        internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty, ContactRecord.AddressPropertyRecord>, IContactAddressPropertyList
        {
            public AddressPropertyList(ContactRecord.AddressPropertyRecord[] records)
                : base(records)
            {
            }
        }

        internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty, ContactRecord.OrganizationPropertyRecord>, IContactOrganizationPropertyList
        {
            public OrganizationPropertyList(ContactRecord.OrganizationPropertyRecord[] records)
                : base(records)
            {
            }

            /// <summary>
            /// Sets Company and Title only; Department, Job and the other organization fields stay
            /// as the new entry leaves them.
            /// </summary>
            public IOrganizationProperty Add(string name, string company, string title)
            {
                IOrganizationProperty item = Add(name);
                item.Company = company;
                item.Title = title;
                return item;
            }

            /// <summary>
            /// The label id is turned into text first, so Add(4, company, title) stores Name "4".
            /// </summary>
            public IOrganizationProperty Add(int labelId, string company, string title)
            {
                return Add(labelId.ToString(), company, title);
            }
        }

        internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty, ContactRecord.DatePropertyRecord>, IContactDatePropertyList
        {
            public DatePropertyList(ContactRecord.DatePropertyRecord[] records)
                : base(records)
            {
            }

            /// <summary>
            /// The date goes into the item's Value; the label is kept in Name, as in the other
            /// named lists.
            /// </summary>
            public IContactDateProperty Add(string name, DateTime time)
            {
                IContactDateProperty item = Add(name);
                item.Value = time;
                return item;
            }

            public IContactDateProperty Add(int labelId, DateTime time)
            {
                return Add(labelId.ToString(), time);
            }
        }

        /// <summary>
        /// Unnamed string entries; the contact uses this list for nick names and notes.
        /// </summary>
        internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty, ContactRecord.StringPropertyRecord>, IContactStringPropertyList
        {
            public StringPropertyList(ContactRecord.StringPropertyRecord[] records)
                : base(records)
            {
            }

            public IContactStringProperty Add(string value)
            {
                StringProperty item = Add();
                item.Value = value;
                return item;
            }
        }

        /// <summary>
        /// Group memberships; each item holds a group id and finds its name through the contact's
        /// manager.
        /// </summary>
        internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty, ContactRecord.GroupPropertyRecord>, IContactGroupPropertyList
        {
            /// <summary>
            /// Assigned only after the base constructor has loaded the items, because the base
            /// constructor runs first.
            /// </summary>
            private Contact owner;

            public GroupPropertyList(Contact owner, ContactRecord.GroupPropertyRecord[] records)
                : base(records)
            {
                this.owner = owner;
                // Loaded items get their Owner here, since PropertyList created them with new T()
                // and left Owner null.
                foreach (GroupProperty item in this)
                {
                    item.Owner = owner;
                }
            }

            /// <summary>
            /// Contains is not checked here, so the same group id can be added more than once;
            /// callers that want one membership per group check first.
            /// </summary>
            public IContactGroupProperty Add(int groupid)
            {
                // Owner is set on new items too, because reading Name dereferences it.
                GroupProperty item = Add();
                item.Owner = owner;
                item.GroupId = groupid;
                return item;
            }

            /// <summary>
            /// Linear scan over the memberships; returns true at the first item with this group id.
            /// </summary>
            public bool Contains(int groupid)
            {
                foreach (IContactGroupProperty item in this)
                {
                    if (item.GroupId == groupid)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Base of every contact property: a data item over one record entry that exposes the
        /// entry's Id.
        /// </summary>
        internal class Property<R> : DataItem<R>, IContactProperty where R : ContactRecord.PropertyRecord, new()
        {
            public int Id
            {
                get { return Record.Id; }
                set { Record.Id = value; }
            }

            /// <summary>
            /// The record is cloned too, so edits to the copy leave this property as it is.
            /// </summary>
            public virtual object Clone()
            {
                // MemberwiseClone copies every other field as a reference, so a cloned
                // GroupProperty shares its Owner with the original.
                Property<R> clone = (Property<R>)MemberwiseClone();
                clone.Record = (R)Record.Clone();
                return clone;
            }
        }

        internal class NamedProperty<R> : Property<R>, INamedProperty where R : ContactRecord.NamedPropertyRecord, new()
        {
            public string Name
            {
                get { return Record.Name; }
                set { Record.Name = value; }
            }
        }

        internal class NormalProperty<R> : NamedProperty<R>, IContactNormalProperty where R : ContactRecord.NormalPropertyRecord, new()
        {
            public string Value
            {
                get { return Record.Value; }
                set { Record.Value = value; }
            }

            public int Primary
            {
                get { return Record.Primary; }
                set { Record.Primary = value; }
            }
        }

        /// <summary>
        /// A closed, non-generic type that the non-generic NormalPropertyList can create through
        /// new().
        /// </summary>
        internal class NormalProperty : NormalProperty<ContactRecord.NormalPropertyRecord>
        {
        }

        internal class IMProperty : NormalProperty<ContactRecord.IMAddressPropertyRecord>, IContactIMProperty
        {
            public string ServiceProvider
            {
                get { return Record.ServiceProvider; }
                set { Record.ServiceProvider = value; }
            }
        }

        internal class AddressProperty : NamedProperty<ContactRecord.AddressPropertyRecord>, IAddressProperty
        {
            /// <summary>
            /// Each address property maps to the record entry's field of the same name.
            /// </summary>
            public string Country { get { return Record.Country; } set { Record.Country = value; } }
            public string Province { get { return Record.Province; } set { Record.Province = value; } }
            public string City { get { return Record.City; } set { Record.City = value; } }
            public string Street { get { return Record.Street; } set { Record.Street = value; } }
            public string Address { get { return Record.Address; } set { Record.Address = value; } }
            public string PostalCode { get { return Record.PostalCode; } set { Record.PostalCode = value; } }
            public string POBox { get { return Record.POBox; } set { Record.POBox = value; } }
            public string ExtendedData { get { return Record.ExtendedData; } set { Record.ExtendedData = value; } }
        }

        internal class OrganizationProperty : NamedProperty<ContactRecord.OrganizationPropertyRecord>, IOrganizationProperty
        {
            /// <summary>
            /// These are the organization entry's own fields; Title here is separate from the
            /// contact's name fields.
            /// </summary>
            public string Company { get { return Record.Company; } set { Record.Company = value; } }
            public string Department { get { return Record.Department; } set { Record.Department = value; } }
            public string Job { get { return Record.Job; } set { Record.Job = value; } }
            public string Title { get { return Record.Title; } set { Record.Title = value; } }
            public string Symbol { get { return Record.Symbol; } set { Record.Symbol = value; } }
            public string CompanyPronunciation { get { return Record.CompanyPronunciation; } set { Record.CompanyPronunciation = value; } }
            public string OfficeLocation { get { return Record.OfficeLocation; } set { Record.OfficeLocation = value; } }
        }

        internal class DateProperty : NamedProperty<ContactRecord.DatePropertyRecord>, IContactDateProperty
        {
            public DateTime Value
            {
                get { return Record.Value; }
                set { Record.Value = value; }
            }
        }

        internal class StringProperty : Property<ContactRecord.StringPropertyRecord>, IContactStringProperty
        {
            public string Value
            {
                get { return Record.Value; }
                set { Record.Value = value; }
            }
        }

        /// <summary>
        /// Its record holds only a group id; the contact is kept in a field and is not stored.
        /// </summary>
        internal class GroupProperty : Property<ContactRecord.GroupPropertyRecord>, IContactGroupProperty
        {
            /// <summary>
            /// Null until a GroupPropertyList sets it.
            /// </summary>
            internal Contact Owner;

            public int GroupId
            {
                get { return Record.GroupId; }
                set { Record.GroupId = value; }
            }

            /// <summary>
            /// The name of the manager's group with this id; empty when there is none.
            /// </summary>
            public string Name
            {
                get
                {
                    // Throws when Owner or the contact's manager is null, because both are
                    // dereferenced; a group id with no matching group is not an error.
                    IContactGroup group = Owner.Owner.Groups.Find(GroupId);
                    return group != null ? group.Name : String.Empty;
                }
            }
        }

        #endregion
    }
}
