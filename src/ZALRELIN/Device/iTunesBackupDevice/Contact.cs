/*
 * Holds one contact read from a backup address book. Its single values sit in a ContactRecord, and
 * each multi-valued part (numbers, emails, addresses, dates, groups and others) sits in its own
 * typed property list. The nested list classes build their Add overloads in layers. A plain Add
 * creates and appends an item, a named Add also sets its label, and further Adds set a value, a
 * company and title, or a date. Every property kind stores its fields in one shared
 * PropertyRecord. A group property reaches back through its contact to the ContactManager to find
 * the group's name.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A contact read from the backup's address book, with its property lists. The backup is
    /// read-only, so saving writes nothing.
    /// </summary>
    internal class Contact : DeviceObject<Contact.ContactRecord>, IContact
    {
        /// <summary>
        /// Plain fields behind the contact's properties, which read and write them directly with no
        /// checks.
        /// </summary>
        internal class ContactRecord : DataRecord
        {
            public int id;
            /// <summary>
            /// The key of the address-book row this contact came from.
            /// </summary>
            public string KeyModify;
            public int accountId;
            public string accountName;
            public string accountType;
            public string givenName;
            public string middleName;
            public string familyName;
            public string fullName;
            public string formalName;
            /// <summary>
            /// picture and pictureData are separate fields with separate properties; nothing here
            /// keeps one in step with the other.
            /// </summary>
            public string picture;
            public byte[] pictureData;
            public string ringTone;
            public DateTime createTime;
            public DateTime modifyTime;
            public string prefix;
            public string suffix;
            public string givenPronunciation;
            public string familyPronunciation;
            public string middlePronunciation;
            public bool favorited;
            public bool hasBirthday;
        }

        /// <summary>
        /// The manager this contact belongs to; group properties use it through Owner to look up
        /// group names.
        /// </summary>
        private ContactManager owner;
        private GroupPropertyList groups;
        /// <summary>
        /// In the code shown, each list is assigned once with the contact and then only filled, so
        /// references handed out by the list properties stay valid.
        /// </summary>
        private NormalPropertyList numbers = new NormalPropertyList();
        private NormalPropertyList emails = new NormalPropertyList();
        private IMPropertyList ims = new IMPropertyList();
        private IMPropertyList socialMedias = new IMPropertyList();
        private AddressPropertyList addresses = new AddressPropertyList();
        private OrganizationPropertyList organizations = new OrganizationPropertyList();
        private NormalPropertyList websites = new NormalPropertyList();
        private NormalPropertyList relatedContacts = new NormalPropertyList();
        private StringPropertyList nicknames = new StringPropertyList();
        private StringPropertyList notes = new StringPropertyList();
        private DatePropertyList dates = new DatePropertyList();
        private NormalPropertyList sips = new NormalPropertyList();

        internal Contact(ContactManager owner)
        {
            this.owner = owner;
            // groups is made here rather than in a field initializer because it needs this
            // contact, and a field initializer can't reference this.
            this.groups = new GroupPropertyList(this);
        }

        public ContactManager Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Id and the other scalar properties map one-to-one onto ContactRecord fields with no
        /// validation, so any value, null names included, is stored as given.
        /// </summary>
        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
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

        public string GivenName
        {
            get { return Record.givenName; }
            set { Record.givenName = value; }
        }

        public string MiddleName
        {
            get { return Record.middleName; }
            set { Record.middleName = value; }
        }

        public string FamilyName
        {
            get { return Record.familyName; }
            set { Record.familyName = value; }
        }

        /// <summary>
        /// The stored full name, or the name parts joined by spaces when none is stored.
        /// </summary>
        public string FullName
        {
            get
            {
                // A stored full name is returned as is, even when it differs from the name parts.
                if (!string.IsNullOrEmpty(Record.fullName))
                {
                    return Record.fullName;
                }
                // Null or empty parts are skipped, so no double spaces appear. Given Ann, no
                // middle name and family name Lee, the result is Ann Lee; with all three empty it
                // is an empty string.
                List<string> parts = new List<string>();
                foreach (string part in new string[] { Record.givenName, Record.middleName, Record.familyName })
                {
                    if (!string.IsNullOrEmpty(part))
                    {
                        parts.Add(part);
                    }
                }
                return string.Join(" ", parts.ToArray());
            }
            // Setting stores the text as given. Setting null or empty brings back the joined-parts
            // result on the next read.
            set { Record.fullName = value; }
        }

        public string FormalName
        {
            get { return Record.formalName; }
            set { Record.formalName = value; }
        }

        public byte[] PictureData
        {
            get { return Record.pictureData; }
            set { Record.pictureData = value; }
        }

        public string Picture
        {
            get { return Record.picture; }
            set { Record.picture = value; }
        }

        public string RingTone
        {
            get { return Record.ringTone; }
            set { Record.ringTone = value; }
        }

        public DateTime CreateTime
        {
            get { return Record.createTime; }
            set { Record.createTime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifyTime; }
            set { Record.modifyTime = value; }
        }

        public string Prefix
        {
            get { return Record.prefix; }
            set { Record.prefix = value; }
        }

        public string Suffix
        {
            get { return Record.suffix; }
            set { Record.suffix = value; }
        }

        public string GivenPronunciation
        {
            get { return Record.givenPronunciation; }
            set { Record.givenPronunciation = value; }
        }

        public string FamilyPronunciation
        {
            get { return Record.familyPronunciation; }
            set { Record.familyPronunciation = value; }
        }

        public string MiddlePronunciation
        {
            get { return Record.middlePronunciation; }
            set { Record.middlePronunciation = value; }
        }

        public bool Favorited
        {
            get { return Record.favorited; }
            set { Record.favorited = value; }
        }

        /// <summary>
        /// Each list property returns the contact's live list, so callers add to and remove from
        /// the contact's own data.
        /// </summary>
        public IContactGroupPropertyList Groups
        {
            get { return groups; }
        }

        public IContactNormalPropertyList PhoneNumbers
        {
            get { return numbers; }
        }

        public IContactNormalPropertyList Emails
        {
            get { return emails; }
        }

        public IContactIMPropertyList IMAddresses
        {
            get { return ims; }
        }

        public IContactIMPropertyList SocialMedias
        {
            get { return socialMedias; }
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

        public IContactNormalPropertyList RelatedContacts
        {
            get { return relatedContacts; }
        }

        public IContactStringPropertyList NickNames
        {
            get { return nicknames; }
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
        /// The base of every property list. T is the concrete item, created through the new()
        /// constraint, and TI is the interface the list exposes to callers.
        /// </summary>
        internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
            where T : class, IDataItem, TI, new()
            where TI : class, IContactProperty
        {
            /// <summary>
            /// Hides the base Add so that a typed item is built and appended in one call; the Add
            /// used inside is the base overload that takes the item itself.
            /// </summary>
            new public T Add()
            {
                T item = new T();
                this.Add(item);
                return item;
            }

            /// <summary>
            /// These explicit interface members route to the typed Add, the base list's Find and
            /// its RejectChanges, so interface callers work on the same items.
            /// </summary>
            TI IContactPropertyList<TI>.Add()
            {
                return Add();
            }

            TI IContactPropertyList<TI>.Find(int id)
            {
                return Find(id);
            }

            void IContactPropertyList<TI>.RejectChanges()
            {
                base.RejectChanges();
            }
        }

        /// <summary>
        /// Adds a label (Name) to each new item, given either as text or as a numeric label id.
        /// </summary>
        internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
            where T : class, IDataItem, TI, new()
            where TI : class, INamedProperty
        {
            public TI Add(string name)
            {
                // The item is appended first and then labelled through its interface.
                TI item = Add();
                item.Name = name;
                return item;
            }

            /// <summary>
            /// A label id is kept as its decimal text, as the address-book labels are.
            /// </summary>
            public TI Add(int labelId)
            {
                // A labelId of 3 becomes "3", so a label given as an id and the same label given
                // as text end up identical.
                return Add(labelId.ToString());
            }
        }

        /// <summary>
        /// Adds a value on top of the label for lists whose items have both Name and Value.
        /// </summary>
        internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI>
            where T : class, IDataItem, TI, new()
            where TI : class, IContactNormalProperty
        {
            public TI Add(string name, string value)
            {
                TI item = Add(name);
                item.Value = value;
                return item;
            }

            public TI Add(int labelId, string value)
            {
                return Add(labelId.ToString(), value);
            }
        }

        /// <summary>
        /// Numbers, emails, websites, related contacts and sips all use this one concrete list
        /// type.
        /// </summary>
        internal class NormalPropertyList : NormalPropertyList<ContactNormalProperty, IContactNormalProperty>, IContactNormalPropertyList
        {
        }

        /// <summary>
        /// IM and social-media items also carry ServiceProvider, which these Add overloads leave
        /// unset.
        /// </summary>
        internal class IMPropertyList : NormalPropertyList<ContactIMProperty, IContactIMProperty>, IContactIMPropertyList
        {
        }

        /// <summary>
        /// Addresses take only a label through these overloads; their parts are set afterwards on
        /// the returned item.
        /// </summary>
        internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList
        {
        }

        internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList
        {
            /// <summary>
            /// Sets the label, company and title; department, job and the other organization fields
            /// keep their defaults.
            /// </summary>
            public IOrganizationProperty Add(string name, string company, string title)
            {
                IOrganizationProperty item = Add(name);
                item.Company = company;
                item.Title = title;
                return item;
            }

            public IOrganizationProperty Add(int labelId, string company, string title)
            {
                return Add(labelId.ToString(), company, title);
            }
        }

        internal class DatePropertyList : NamedPropertyList<ContactDateProperty, IContactDateProperty>, IContactDatePropertyList
        {
            /// <summary>
            /// The date goes into the record's date field, not its value text.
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

        internal class StringPropertyList : PropertyList<ContactStringProperty, IContactStringProperty>, IContactStringPropertyList
        {
            /// <summary>
            /// Nicknames and notes have no label: only Value is set.
            /// </summary>
            public IContactStringProperty Add(string value)
            {
                ContactStringProperty item = Add();
                item.Value = value;
                return item;
            }
        }

        /// <summary>
        /// Group memberships hold group ids only; the groups themselves belong to the
        /// ContactManager.
        /// </summary>
        internal class GroupPropertyList : PropertyList<ContactGroupProperty, IContactGroupProperty>, IContactGroupPropertyList
        {
            private Contact owner;

            public GroupPropertyList(Contact owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Builds the item with this contact so that its Name can find the group. Items made by
            /// the inherited parameterless Add have no contact, so their Name is null. Add doesn't
            /// call Contains, so adding the same id twice stores two entries.
            /// </summary>
            public IContactGroupProperty Add(int groupid)
            {
                ContactGroupProperty item = new ContactGroupProperty(owner);
                item.GroupId = groupid;
                this.Add(item);
                return item;
            }

            /// <summary>
            /// A linear scan over the memberships: true on the first match, false when nothing
            /// matches or the list is empty.
            /// </summary>
            public bool Contains(int groupid)
            {
                foreach (ContactGroupProperty item in this)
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
        /// The fields of every kind of contact property; each kind uses its own.
        /// </summary>
        internal class PropertyRecord : DataRecord
        {
            public int id;
            /// <summary>
            /// The key of the address-book value this property came from.
            /// </summary>
            public string KeyModify;
            public string name;
            /// <summary>
            /// value holds the text of normal, IM and string properties alike; date properties use
            /// date instead.
            /// </summary>
            public string value;
            /// <summary>
            /// Stored and returned as given; nothing here limits a list to one primary entry.
            /// </summary>
            public int primary;
            public string serviceProvider;
            public DateTime date;
            public int groupId;
            public string country;
            public string province;
            public string city;
            public string street;
            public string address;
            public string postalCode;
            public string poBox;
            public string extendedData;
            public string company;
            public string department;
            public string job;
            public string title;
            public string symbol;
            public string companyPronunciation;
            public string officeLocation;
        }

        /// <summary>
        /// The common base: every property wraps a PropertyRecord and exposes its id.
        /// </summary>
        internal abstract class ContactProperty : DataItem<PropertyRecord>, IContactProperty
        {
            public int Id
            {
                get { return Record.id; }
                set { Record.id = value; }
            }

            public virtual object Clone()
            {
                // MemberwiseClone copies references, so the record is replaced with the result of
                // Record.Clone() to keep the clone from sharing the original's record. Other
                // fields, such as a group property's contact, stay shared.
                ContactProperty item = (ContactProperty)MemberwiseClone();
                item.Record = (PropertyRecord)Record.Clone();
                return item;
            }
        }

        internal class ContactNormalProperty : ContactProperty, IContactNormalProperty
        {
            public ContactNormalProperty()
            {
            }

            /// <summary>
            /// Sets the name and value directly on the record; Primary keeps its default.
            /// </summary>
            public ContactNormalProperty(string name, string value)
            {
                Record.name = name;
                Record.value = value;
            }

            public string Name
            {
                get { return Record.name; }
                set { Record.name = value; }
            }

            public string Value
            {
                get { return Record.value; }
                set { Record.value = value; }
            }

            public int Primary
            {
                get { return Record.primary; }
                set { Record.primary = value; }
            }
        }

        internal class ContactIMProperty : ContactNormalProperty, IContactIMProperty
        {
            public ContactIMProperty()
            {
            }

            /// <summary>
            /// Passes the name and value to the normal-property constructor; ServiceProvider stays
            /// unset.
            /// </summary>
            public ContactIMProperty(string name, string value)
                : base(name, value)
            {
            }

            public string ServiceProvider
            {
                get { return Record.serviceProvider; }
                set { Record.serviceProvider = value; }
            }
        }

        internal class ContactStringProperty : ContactProperty, IContactStringProperty
        {
            public string Value
            {
                get { return Record.value; }
                set { Record.value = value; }
            }
        }

        internal class ContactDateProperty : ContactProperty, IContactDateProperty
        {
            public ContactDateProperty()
            {
            }

            /// <summary>
            /// Sets the name and date together, in the same record fields that the date list's
            /// Add(name, time) fills.
            /// </summary>
            public ContactDateProperty(string name, DateTime value)
            {
                Record.name = name;
                Record.date = value;
            }

            public string Name
            {
                get { return Record.name; }
                set { Record.name = value; }
            }

            public DateTime Value
            {
                get { return Record.date; }
                set { Record.date = value; }
            }
        }

        internal class ContactGroupProperty : ContactProperty, IContactGroupProperty
        {
            private Contact contact;

            /// <summary>
            /// Used by the list's inherited Add through new(); without a contact, Name returns
            /// null.
            /// </summary>
            public ContactGroupProperty()
            {
            }

            public ContactGroupProperty(Contact contact)
            {
                this.contact = contact;
            }

            public int GroupId
            {
                get { return Record.groupId; }
                set { Record.groupId = value; }
            }

            /// <summary>
            /// The name of the group in the contact's manager; null when the group isn't loaded.
            /// </summary>
            public string Name
            {
                get
                {
                    // Without a contact, or when the manager finds no group with this id, the name
                    // is null instead of an exception.
                    ContactGroup group = contact != null ? contact.Owner.Groups.Find(GroupId) : null;
                    return group != null ? group.Name : null;
                }
            }
        }

        internal class AddressProperty : ContactProperty, IAddressProperty
        {
            public AddressProperty()
            {
            }

            /// <summary>
            /// Only the label is set; every address part is filled afterwards through the setters.
            /// </summary>
            public AddressProperty(string name)
            {
                Record.name = name;
            }

            public string Name
            {
                get { return Record.name; }
                set { Record.name = value; }
            }

            public string Country
            {
                get { return Record.country; }
                set { Record.country = value; }
            }

            public string Province
            {
                get { return Record.province; }
                set { Record.province = value; }
            }

            public string City
            {
                get { return Record.city; }
                set { Record.city = value; }
            }

            public string Street
            {
                get { return Record.street; }
                set { Record.street = value; }
            }

            /// <summary>
            /// Address is its own field, separate from street, city and the other parts; nothing
            /// here builds it from them.
            /// </summary>
            public string Address
            {
                get { return Record.address; }
                set { Record.address = value; }
            }

            public string PostalCode
            {
                get { return Record.postalCode; }
                set { Record.postalCode = value; }
            }

            public string POBox
            {
                get { return Record.poBox; }
                set { Record.poBox = value; }
            }

            public string ExtendedData
            {
                get { return Record.extendedData; }
                set { Record.extendedData = value; }
            }
        }

        internal class OrganizationProperty : ContactProperty, IOrganizationProperty
        {
            public OrganizationProperty()
            {
            }

            /// <summary>
            /// Sets the same three values as OrganizationPropertyList's three-value Add: label,
            /// company and title.
            /// </summary>
            public OrganizationProperty(string name, string company, string title)
            {
                Record.name = name;
                Record.company = company;
                Record.title = title;
            }

            public string Name
            {
                get { return Record.name; }
                set { Record.name = value; }
            }

            public string Company
            {
                get { return Record.company; }
                set { Record.company = value; }
            }

            public string Department
            {
                get { return Record.department; }
                set { Record.department = value; }
            }

            public string Job
            {
                get { return Record.job; }
                set { Record.job = value; }
            }

            public string Title
            {
                get { return Record.title; }
                set { Record.title = value; }
            }

            public string Symbol
            {
                get { return Record.symbol; }
                set { Record.symbol = value; }
            }

            public string CompanyPronunciation
            {
                get { return Record.companyPronunciation; }
                set { Record.companyPronunciation = value; }
            }

            public string OfficeLocation
            {
                get { return Record.officeLocation; }
                set { Record.officeLocation = value; }
            }
        }

        #endregion
    }
}
