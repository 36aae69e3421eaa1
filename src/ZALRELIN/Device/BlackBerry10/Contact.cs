/*
 * Models one contact held by a ContactManager as a ContactRecord plus eleven property lists, one
 * per multi-valued field: groups, emails, phone numbers, IM addresses, SIP entries, postal
 * addresses, organizations, dates, websites, nicknames and notes. The generic list chain adds
 * behaviour in layers. PropertyList creates items, adds them and exposes them through interface
 * types; NamedPropertyList adds lookup and creation by name; NormalPropertyList adds creation from
 * a name and a value. A label id becomes a name through its decimal text. Each concrete list also
 * implements IPropertyCollection, so an item's id can be swapped from an old value to a new one.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.BlackBerry10
{
    internal partial class Contact : DataItem<ContactRecord>, IContact
    {
        /// <summary>
        /// Manager this contact belongs to. It is exposed as Owner, and GroupProperty.Name reads it
        /// to reach the manager's group list.
        /// </summary>
        private ContactManager owner;
        /// <summary>
        /// Entries linking this contact to ContactGroup ids. Unlike the other lists, it is built
        /// with this contact as owner so its items can resolve group names.
        /// </summary>
        private GroupPropertyList groups;
        private NormalPropertyList emails;
        private NormalPropertyList numbers;
        private IMPropertyList ims;
        private NormalPropertyList sip;
        private AddressPropertyList addresses;
        private OrganizationPropertyList organizations;
        private DatePropertyList dates;
        private NormalPropertyList websites;
        private StringPropertyList nicknames;
        private StringPropertyList notes;

        /// <summary>
        /// Creates an empty list for every field. Only the group list receives the contact, because
        /// GroupPropertyList.Add(int) hands it on to each new GroupProperty.
        /// </summary>
        internal Contact(ContactManager owner)
        {
            this.owner = owner;
            groups = new GroupPropertyList(this);
            emails = new NormalPropertyList();
            numbers = new NormalPropertyList();
            ims = new IMPropertyList();
            sip = new NormalPropertyList();
            addresses = new AddressPropertyList();
            organizations = new OrganizationPropertyList();
            websites = new NormalPropertyList();
            nicknames = new StringPropertyList();
            notes = new StringPropertyList();
            dates = new DatePropertyList();
        }

        internal partial class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI> where T : class, IDataItem, TI, new() where TI : class, IContactProperty
        {
            /// <summary>
            /// Contact that items created by this list belong to. Only the owner-taking
            /// constructors set it; the other constructors leave it null.
            /// </summary>
            protected Contact owner;

            public PropertyList()
            {
            }

            public PropertyList(Contact owner)
            {
                this.owner = owner;
            }

            public PropertyList(IEnumerable<TI> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Fills the list from the collection through the collection constructor first, then
            /// records the owner.
            /// </summary>
            public PropertyList(Contact owner, IEnumerable<TI> collection)
                : this(collection)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Creates a default item with T's parameterless constructor, appends it and returns it
            /// so the caller can fill in its fields afterwards.
            /// </summary>
            public virtual T Add()
            {
                T item = new T();
                Add(item);
                return item;
            }

            /// <summary>
            /// Takes the interface type and casts it to T. An item of some other class that
            /// implements TI throws InvalidCastException at the cast.
            /// </summary>
            public void Add(TI item)
            {
                base.Add((T)item);
            }

            /// <summary>
            /// Returns the new item typed as TI. Because T is constrained to derive from TI, the
            /// as-cast cannot turn a created item into null.
            /// </summary>
            TI IContactPropertyList<TI>.Add()
            {
                return Add() as TI;
            }

            /// <summary>
            /// Looks the item up with the inherited Find by id. A null from Find passes through the
            /// as-cast as null, so callers must handle a missing id.
            /// </summary>
            TI IContactPropertyList<TI>.Find(System.Int32 id)
            {
                return Find(id) as TI;
            }

            /// <summary>
            /// Exposes the inherited RejectChanges through the interface, which the class cannot
            /// otherwise reach under that name.
            /// </summary>
            void IContactPropertyList<TI>.RejectChanges()
            {
                base.RejectChanges();
            }
        }

        internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI> where T : class, TI, new() where TI : class, INamedProperty
        {
            public NamedPropertyList()
            {
            }

            public NamedPropertyList(IEnumerable<TI> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Linear scan using ordinal, case-sensitive string equality. It returns the first
            /// match, so with duplicate names only the earliest item is found; with no match it
            /// returns null.
            /// </summary>
            public TI FindByName(String name)
            {
                foreach (var item in this)
                {
                    if (item.Name == name)
                        return item as TI;
                }
                return null;
            }

            /// <summary>
            /// Creates a blank item through PropertyList.Add, so the item is already in the list
            /// when its Name is set.
            /// </summary>
            public TI Add(String name)
            {
                TI item = base.Add();
                item.Name = name;
                return item;
            }

            /// <summary>
            /// Stores the label id as decimal text: Add(2) creates an item named "2". A later
            /// FindByName must pass the same text, "2", to find it.
            /// </summary>
            public TI Add(Int32 labelId)
            {
                return Add(labelId.ToString());
            }

            TI INamedPropertyList<TI>.Add(System.String name)
            {
                return Add(name);
            }

            TI INamedPropertyList<TI>.Add(System.Int32 labelId)
            {
                return Add(labelId);
            }
        }

        internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI> where T : class, TI, new() where TI : class, IContactNormalProperty
        {
            public NormalPropertyList()
            {
            }

            public NormalPropertyList(IEnumerable<TI> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Builds on Add(name), so the item is in the list, already named, before its Value is
            /// assigned.
            /// </summary>
            public TI Add(String name, String value)
            {
                TI item = Add(name);
                item.Value = value;
                return item;
            }

            /// <summary>
            /// Same label-to-text rule as Add(Int32): Add(5, "x") creates an item named "5" whose
            /// value is "x".
            /// </summary>
            public TI Add(Int32 labelId, String value)
            {
                return Add(labelId.ToString(), value);
            }
        }

        /// <summary>
        /// Holds the links from a contact to its groups. Each item stores a group id and reads its
        /// display name from the manager.
        /// </summary>
        internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty>, IContactGroupPropertyList, IPropertyCollection
        {
            public GroupPropertyList(Contact owner)
                : base(owner)
            {
            }

            public GroupPropertyList(Contact owner, IEnumerable<IContactGroupProperty> collection)
                : base(owner, collection)
            {
            }

            /// <summary>
            /// Uses GroupProperty's owner-taking constructor instead of the base parameterless Add,
            /// so the new item carries the contact that its Name getter reads.
            /// </summary>
            public IContactGroupProperty Add(int groupid)
            {
                IContactGroupProperty item = new GroupProperty(owner, groupid);
                Add(item);
                return item;
            }

            /// <summary>
            /// Compares each entry's GroupId, not the entry's own Id. Returns false for an empty
            /// list.
            /// </summary>
            public Boolean Contains(System.Int32 groupid)
            {
                foreach (GroupProperty item in this)
                {
                    if (item.GroupId == groupid)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Finds the item by its current id and sets its Id to newid. An oldid that matches no
            /// item is ignored without any error.
            /// </summary>
            public void UpdateId(Int32 oldid, Int32 newid)
            {
                GroupProperty item = Find(oldid);
                if (item != null)
                    item.Id = newid;
            }
        }

        /// <summary>
        /// Concrete list used for emails, phone numbers, SIP entries and websites.
        /// </summary>
        internal class NormalPropertyList : NormalPropertyList<NormalProperty, IContactNormalProperty>, IContactNormalPropertyList, IPropertyCollection
        {
            public NormalPropertyList()
            {
            }

            public NormalPropertyList(IEnumerable<IContactNormalProperty> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Same id swap as in the group list: an unknown oldid leaves the list unchanged.
            /// </summary>
            public void UpdateId(Int32 oldid, Int32 newid)
            {
                NormalProperty item = Find(oldid);
                if (item != null)
                    item.Id = newid;
            }

            /// <summary>
            /// Routes the interface call to the generic base, so calls made through
            /// IContactNormalPropertyList behave the same way: add, name, then set the value.
            /// </summary>
            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(string name, string value)
            {
                return base.Add(name, value);
            }

            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(int labelId, string value)
            {
                return base.Add(labelId, value);
            }
        }

        /// <summary>
        /// List of IM addresses. It uses the generic name-and-value creation; ServiceProvider must
        /// be set on the returned item afterwards.
        /// </summary>
        internal class IMPropertyList : NormalPropertyList<IMProperty, IContactIMProperty>, IContactIMPropertyList, IPropertyCollection
        {
            public IMPropertyList()
            {
            }

            public IMPropertyList(IEnumerable<IContactIMProperty> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Swaps an IM item's id; an unknown oldid is ignored.
            /// </summary>
            public void UpdateId(Int32 oldid, Int32 newid)
            {
                IMProperty item = Find(oldid);
                if (item != null)
                    item.Id = newid;
            }

            /// <summary>
            /// Returns the item created by the generic base, typed as IContactIMProperty.
            /// </summary>
            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(string name, string value)
            {
                return base.Add(name, value);
            }

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(int labelId, string value)
            {
                return base.Add(labelId, value);
            }
        }

        /// <summary>
        /// List of postal addresses. Items come only from Add() or Add(name), so the address fields
        /// are set on the returned item.
        /// </summary>
        internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList, IPropertyCollection
        {
            public AddressPropertyList()
            {
            }

            public AddressPropertyList(IEnumerable<IAddressProperty> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Swaps an address item's id; an unknown oldid is ignored.
            /// </summary>
            public void UpdateId(Int32 oldid, Int32 newid)
            {
                AddressProperty item = Find(oldid);
                if (item != null)
                    item.Id = newid;
            }
        }

        /// <summary>
        /// List of unnamed text values, used for nicknames and notes. FindByName is not available
        /// here.
        /// </summary>
        internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty>, IContactStringPropertyList, IPropertyCollection
        {
            public StringPropertyList()
            {
            }

            public StringPropertyList(IEnumerable<IContactStringProperty> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Builds the item with its value already set, because StringProperty has no name to
            /// add by.
            /// </summary>
            public IContactStringProperty Add(String value)
            {
                StringProperty item = new StringProperty(value);
                base.Add(item);
                return item;
            }

            /// <summary>
            /// Swaps a text item's id; an unknown oldid is ignored.
            /// </summary>
            public void UpdateId(Int32 oldid, Int32 newid)
            {
                StringProperty item = Find(oldid);
                if (item != null)
                    item.Id = newid;
            }
        }

        internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList, IPropertyCollection
        {
            public OrganizationPropertyList()
            {
            }

            public OrganizationPropertyList(IEnumerable<IOrganizationProperty> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Name, company and title are set through the constructor. Department, job and the
            /// other organization fields keep their defaults until they are assigned.
            /// </summary>
            public IOrganizationProperty Add(String name, String company, String title)
            {
                OrganizationProperty item = new OrganizationProperty(name, company, title);
                base.Add(item);
                return item;
            }

            /// <summary>
            /// Label id to text as elsewhere: Add(1, "Co", "Dev") creates an item named "1".
            /// </summary>
            public IOrganizationProperty Add(Int32 labelId, String company, String title)
            {
                return Add(labelId.ToString(), company, title);
            }

            /// <summary>
            /// Swaps an organization item's id; an unknown oldid is ignored.
            /// </summary>
            public void UpdateId(Int32 oldid, Int32 newid)
            {
                OrganizationProperty item = Find(oldid);
                if (item != null)
                    item.Id = newid;
            }
        }

        internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty>, IContactDatePropertyList, IPropertyCollection
        {
            public DatePropertyList()
            {
            }

            public DatePropertyList(IEnumerable<IContactDateProperty> collection)
                : base(collection)
            {
            }

            /// <summary>
            /// Builds the item with its name and date set, then appends it through the
            /// interface-typed Add.
            /// </summary>
            public IContactDateProperty Add(String name, DateTime value)
            {
                IContactDateProperty item = new DateProperty(name, value);
                base.Add(item);
                return item;
            }

            /// <summary>
            /// Label id to text: Add(4, someDate) creates a date item named "4".
            /// </summary>
            public IContactDateProperty Add(Int32 labelId, DateTime value)
            {
                return Add(labelId.ToString(), value);
            }

            /// <summary>
            /// Swaps a date item's id; an unknown oldid is ignored.
            /// </summary>
            public void UpdateId(Int32 oldid, Int32 newid)
            {
                DateProperty item = Find(oldid);
                if (item != null)
                    item.Id = newid;
            }
        }

        /// <summary>
        /// One membership of a contact in a group. Only the group id is stored; the name is looked
        /// up when it is read.
        /// </summary>
        internal class GroupProperty : DataItem<GroupPropertyRecord>, IContactGroupProperty
        {
            /// <summary>
            /// Contact whose manager is used to resolve the group name. Only the owner-taking
            /// constructor sets it.
            /// </summary>
            private Contact owner;

            public GroupProperty()
            {
            }

            internal GroupProperty(Contact owner, Int32 groupid)
            {
                this.owner = owner;
                this.Record.groupid = groupid;
            }

            /// <summary>
            /// MemberwiseClone shares owner and, at first, the record reference. The record
            /// reference is then replaced with the result of Record.Clone().
            /// </summary>
            virtual public Object Clone()
            {
                var clone = MemberwiseClone() as GroupProperty;
                clone.Record = Record.Clone() as GroupPropertyRecord;
                return clone;
            }

            public Int32 Id { get { return this.Record.id; } set { this.Record.id = value; } }
            public Int32 GroupId { get { return this.Record.groupid; } set { this.Record.groupid = value; } }
            /// <summary>
            /// Has no stored value. It resolves GroupId against the owning manager's Groups on
            /// every read, so a renamed group shows its new name here. When no group has that id,
            /// it returns an empty string.
            /// </summary>
            public String Name
            {
                get
                {
                    var group = owner.Owner.Groups.Find(GroupId);
                    if (group != null)
                        return group.Name;
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Labelled value item for emails, phone numbers, SIP entries and websites, stored in a
        /// NormalPropertyRecord.
        /// </summary>
        internal class NormalProperty : DataItem<NormalPropertyRecord>, IContactNormalProperty
        {
            public NormalProperty()
            {
            }

            public NormalProperty(String name, String value)
            {
                this.Record.name = name;
                this.Record.value = value;
            }

            /// <summary>
            /// The copy gets the result of Record.Clone() in place of the record reference that
            /// MemberwiseClone shares.
            /// </summary>
            virtual public Object Clone()
            {
                var clone = MemberwiseClone() as NormalProperty;
                clone.Record = Record.Clone() as NormalPropertyRecord;
                return clone;
            }

            public Int32 Id { get { return this.Record.id; } set { this.Record.id = value; } }
            public String Name { get { return this.Record.name; } set { this.Record.name = value; } }
            public String Value { get { return this.Record.value; } set { this.Record.value = value; } }
            public Int32 Primary { get { return this.Record.primary; } set { this.Record.primary = value; } }
        }

        /// <summary>
        /// IM item. Its record extends the normal record with a service provider field.
        /// </summary>
        internal class IMProperty: DataItem<IMAddressPropertyRecord>, IContactIMProperty
        {
            public IMProperty()
            {
            }

            public IMProperty(String name, String value)
            {
                this.Record.name = name;
                this.Record.value = value;
            }

            /// <summary>
            /// The copy gets the result of Record.Clone() in place of the shared record reference.
            /// </summary>
            virtual public Object Clone()
            {
                var clone = MemberwiseClone() as IMProperty;
                clone.Record = Record.Clone() as IMAddressPropertyRecord;
                return clone;
            }

            public Int32 Id { get { return this.Record.id; } set { this.Record.id = value; } }
            public String Name { get { return this.Record.name; } set { this.Record.name = value; } }
            public String ServiceProvider { get { return this.Record.serviceprovider; } set { this.Record.serviceprovider = value; } }
            public String Value { get { return this.Record.value; } set { this.Record.value = value; } }
            public Int32 Primary { get { return this.Record.primary; } set { this.Record.primary = value; } }
        }

        /// <summary>
        /// Unnamed text item backed by a StringPropertyRecord, which holds only an id and a value.
        /// </summary>
        internal class StringProperty : DataItem<StringPropertyRecord>, IContactStringProperty
        {
            public StringProperty()
            {
            }

            public StringProperty(String value)
            {
                this.Record.value = value;
            }

            /// <summary>
            /// The copy gets the result of Record.Clone() in place of the shared record reference.
            /// </summary>
            virtual public Object Clone()
            {
                var clone = MemberwiseClone() as StringProperty;
                clone.Record = Record.Clone() as StringPropertyRecord;
                return clone;
            }

            public Int32 Id { get { return this.Record.id; } set { this.Record.id = value; } }
            public String Value { get { return this.Record.value; } set { this.Record.value = value; } }
        }

        /// <summary>
        /// Postal address item. Its record extends NormalPropertyRecord, and every address part is
        /// a separate string field on it.
        /// </summary>
        internal class AddressProperty : DataItem<AddressPropertyRecord>, IAddressProperty
        {
            public AddressProperty()
            {
            }

            public AddressProperty(String name)
            {
                this.Record.name = name;
            }

            /// <summary>
            /// The copy gets the result of Record.Clone() in place of the shared record reference.
            /// </summary>
            virtual public Object Clone()
            {
                var clone = MemberwiseClone() as AddressProperty;
                clone.Record = Record.Clone() as AddressPropertyRecord;
                return clone;
            }

            public Int32 Id { get { return this.Record.id; } set { this.Record.id = value; } }
            public String Name { get { return this.Record.name; } set { this.Record.name = value; } }
            public String Address { get { return this.Record.address; } set { this.Record.address = value; } }
            public String Country { get { return this.Record.country; } set { this.Record.country = value; } }
            public String Province { get { return this.Record.province; } set { this.Record.province = value; } }
            public String City { get { return this.Record.city; } set { this.Record.city = value; } }
            public String Street { get { return this.Record.street; } set { this.Record.street = value; } }
            public String PostalCode { get { return this.Record.postcode; } set { this.Record.postcode = value; } }
            public String POBox { get { return this.Record.pobox; } set { this.Record.pobox = value; } }
            public String ExtendedData { get { return this.Record.extendeddata; } set { this.Record.extendeddata = value; } }
        }

        /// <summary>
        /// Organization item. Its record extends NormalPropertyRecord with the company-related
        /// fields.
        /// </summary>
        internal class OrganizationProperty : DataItem<OrganizationPropertyRecord>, IOrganizationProperty
        {
            public OrganizationProperty()
            {
            }

            public OrganizationProperty(String name, String company, String title)
            {
                this.Record.name = name;
                this.Record.company = company;
                this.Record.title = title;
            }

            /// <summary>
            /// The copy gets the result of Record.Clone() in place of the shared record reference.
            /// </summary>
            virtual public Object Clone()
            {
                var clone = MemberwiseClone() as OrganizationProperty;
                clone.Record = Record.Clone() as OrganizationPropertyRecord;
                return clone;
            }

            public Int32 Id { get { return this.Record.id; } set { this.Record.id = value; } }
            public String Name { get { return this.Record.name; } set { this.Record.name = value; } }
            public String Department { get { return this.Record.department; } set { this.Record.department = value; } }
            public String Company { get { return this.Record.company; } set { this.Record.company = value; } }
            public String Job { get { return this.Record.job; } set { this.Record.job = value; } }
            public String Title { get { return this.Record.title; } set { this.Record.title = value; } }
            public String Symbol { get { return Record.symbol; } set { Record.symbol = value; } }
            public String CompanyPronunciation { get { return this.Record.companypronunciation; } set { this.Record.companypronunciation = value; } }
            public String OfficeLocation { get { return Record.officelocation; } set { Record.officelocation = value; } }
        }

        /// <summary>
        /// Named date item. Its record derives from NamedPropertyRecord, so its value is a DateTime
        /// rather than a string.
        /// </summary>
        internal class DateProperty : DataItem<DatePropertyRecord>, IContactDateProperty
        {
            public DateProperty()
            {
            }

            public DateProperty(String name, DateTime value)
            {
                this.Record.name = name;
                this.Record.value = value;
            }

            /// <summary>
            /// The copy gets the result of Record.Clone() in place of the shared record reference.
            /// </summary>
            virtual public Object Clone()
            {
                var clone = MemberwiseClone() as DateProperty;
                clone.Record = Record.Clone() as DatePropertyRecord;
                return clone;
            }

            public DateTime Value { get { return this.Record.value; } set { this.Record.value = value; } }
            public Int32 Id { get { return this.Record.id; } set { this.Record.id = value; } }
            public String Name { get { return this.Record.name; } set { this.Record.name = value; } }
        }

        /// <summary>
        /// Implemented by every concrete property list, so a caller can replace an item's id
        /// without knowing the list's item type.
        /// </summary>
        internal interface IPropertyCollection
        {
            void UpdateId(Int32 oldid, Int32 newid);
        }
    }
}
