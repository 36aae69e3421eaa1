/*
 * Exposes one address-book contact read from a backup: scalar fields live in a ContactRecord
 * reached through Record, while the eleven multi-valued properties sit in lists owned by the
 * contact itself. Every list's own Add overloads throw NotSupportedException and their
 * AcceptChanges and RejectChanges do nothing, so the lists are read and searched, not edited
 * through those members. Save returns a task built with false instead of writing anything.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// A contact of the backup's address book. The backup is read only: its property lists hold
    /// what was read and take no new entries.
    /// </summary>
    class Contact : DataItem<Contact.ContactRecord>, IContact
    {
        /// <summary>
        /// Clone comes from DataRecord's MemberwiseClone, which is shallow: an original and an edit
        /// copy share the same pictureData array, so changing its bytes in place touches both,
        /// while assigning a new array to one does not.
        /// </summary>
        public class ContactRecord : DataRecord
        {
            public int id;
            public int accountId;
            public string accountName, accountType;
            public string givenName, middleName, familyName, fullName, formalName;
            public byte[] pictureData;
            public string picture, ringTone;
            public DateTime createTime, modifiedTime;
            public string prefix, suffix, givenPronunciation, familyPronunciation, middlePronunciation;
            public bool favorited;
        }

        private ContactManager owner;
        /// <summary>
        /// These lists belong to the contact, not the record, so cloning the record never copies
        /// them; each field is created once here and never reassigned, so the getters below always
        /// return the same non-null list.
        /// </summary>
        private GroupPropertyList groups = new GroupPropertyList();
        private NormalPropertyList phoneNumbers = new NormalPropertyList();
        private NormalPropertyList emails = new NormalPropertyList();
        private IMPropertyList imAddresses = new IMPropertyList();
        private AddressPropertyList addresses = new AddressPropertyList();
        private OrganizationPropertyList organizations = new OrganizationPropertyList();
        private NormalPropertyList websites = new NormalPropertyList();
        private StringPropertyList nickNames = new StringPropertyList();
        private StringPropertyList notes = new StringPropertyList();
        private DatePropertyList dates = new DatePropertyList();
        private NormalPropertyList sips = new NormalPropertyList();

        public Contact(ContactManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Each property reads and writes the field of whatever record Record returns; none
        /// validates or converts its value.
        /// </summary>
        public int Id { get { return Record.id; } set { Record.id = value; } }
        public int AccountId { get { return Record.accountId; } set { Record.accountId = value; } }
        public string AccountName { get { return Record.accountName; } set { Record.accountName = value; } }
        public string AccountType { get { return Record.accountType; } set { Record.accountType = value; } }
        public string GivenName { get { return Record.givenName; } set { Record.givenName = value; } }
        public string MiddleName { get { return Record.middleName; } set { Record.middleName = value; } }
        public string FamilyName { get { return Record.familyName; } set { Record.familyName = value; } }
        public string FullName { get { return Record.fullName; } set { Record.fullName = value; } }
        public string FormalName { get { return Record.formalName; } set { Record.formalName = value; } }
        /// <summary>
        /// Returns the array itself, not a copy, so a caller editing its bytes changes the record.
        /// </summary>
        public byte[] PictureData { get { return Record.pictureData; } set { Record.pictureData = value; } }
        public string Picture { get { return Record.picture; } set { Record.picture = value; } }
        public string RingTone { get { return Record.ringTone; } set { Record.ringTone = value; } }
        public DateTime CreateTime { get { return Record.createTime; } set { Record.createTime = value; } }
        public DateTime ModifiedTime { get { return Record.modifiedTime; } set { Record.modifiedTime = value; } }
        public string Prefix { get { return Record.prefix; } set { Record.prefix = value; } }
        public string Suffix { get { return Record.suffix; } set { Record.suffix = value; } }
        public string GivenPronunciation { get { return Record.givenPronunciation; } set { Record.givenPronunciation = value; } }
        public string FamilyPronunciation { get { return Record.familyPronunciation; } set { Record.familyPronunciation = value; } }
        public string MiddlePronunciation { get { return Record.middlePronunciation; } set { Record.middlePronunciation = value; } }
        public bool Favorited { get { return Record.favorited; } set { Record.favorited = value; } }

        public IContactGroupPropertyList Groups { get { return groups; } }
        public IContactNormalPropertyList PhoneNumbers { get { return phoneNumbers; } }
        public IContactNormalPropertyList Emails { get { return emails; } }
        public IContactIMPropertyList IMAddresses { get { return imAddresses; } }
        public IContactAddressPropertyList Addresses { get { return addresses; } }
        public IContactOrganizationPropertyList Organizations { get { return organizations; } }
        public IContactNormalPropertyList Websites { get { return websites; } }
        public IContactStringPropertyList NickNames { get { return nickNames; } }
        public IContactStringPropertyList Notes { get { return notes; } }
        public IContactDatePropertyList Dates { get { return dates; } }
        public IContactNormalPropertyList Sips { get { return sips; } }

        /// <summary>
        /// The backup is read only: nothing is saved.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return new DummyAsyncTask(false, callback, userState);
        }

        #region Property lists (read only)

        /// <summary>
        /// Declares only Add overloads that throw; List&lt;T&gt;.Add(T) is still inherited, so code
        /// holding the concrete type can fill the list.
        /// </summary>
        internal class PropertyList<T> : List<T>, IContactPropertyList<T> where T : IContactProperty
        {
            public T Add() { throw new NotSupportedException(); }
            public T Add(int labelId) { throw new NotSupportedException(); }
            public T Add(string name) { throw new NotSupportedException(); }
            /// <summary>
            /// The lambda selects List&lt;T&gt;.Find(Predicate) rather than recursing; the first
            /// entry with the id wins and a miss gives default(T).
            /// </summary>
            public T Find(int id) { return this.Find(item => item.Id == id); }
            /// <summary>
            /// Both are no-ops, so entries added or removed stay as they are either way.
            /// </summary>
            public void AcceptChanges() { }
            public void RejectChanges() { }
        }

        /// <summary>
        /// Adds the name-and-value and label-and-value overloads, both throwing; IMPropertyList
        /// inherits them unchanged.
        /// </summary>
        internal class NormalPropertyList<T> : PropertyList<T>, IContactNormalPropertyList<T> where T : IContactNormalProperty
        {
            public T Add(string name, string value) { throw new NotSupportedException(); }
            public T Add(int labelId, string value) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// A closed type over IContactNormalProperty, used here for phone numbers, e-mails,
        /// websites and SIP entries.
        /// </summary>
        internal class NormalPropertyList : NormalPropertyList<IContactNormalProperty>, IContactNormalPropertyList { }

        internal class IMPropertyList : NormalPropertyList<IContactIMProperty>, IContactIMPropertyList { }

        internal class AddressPropertyList : PropertyList<IAddressProperty>, IContactAddressPropertyList { }

        internal class OrganizationPropertyList : PropertyList<IOrganizationProperty>, IContactOrganizationPropertyList
        {
            /// <summary>
            /// Both overloads throw whatever the arguments, as do those of the date list.
            /// </summary>
            public IOrganizationProperty Add(string name, string company, string title) { throw new NotSupportedException(); }
            public IOrganizationProperty Add(int labelId, string company, string title) { throw new NotSupportedException(); }
        }

        internal class DatePropertyList : PropertyList<IContactDateProperty>, IContactDatePropertyList
        {
            public IContactDateProperty Add(string name, DateTime time) { throw new NotSupportedException(); }
            public IContactDateProperty Add(int labelId, DateTime time) { throw new NotSupportedException(); }
        }

        internal class StringPropertyList : PropertyList<IContactStringProperty>, IContactStringPropertyList
        {
            /// <summary>
            /// new hides the inherited Add(string name); both throw, so the hiding only renames the
            /// parameter.
            /// </summary>
            public new IContactStringProperty Add(string value) { throw new NotSupportedException(); }
        }

        internal class GroupPropertyList : PropertyList<IContactGroupProperty>, IContactGroupPropertyList
        {
            /// <summary>
            /// Hides the inherited Add(int labelId) the same way; both throw.
            /// </summary>
            public new IContactGroupProperty Add(int groupid) { throw new NotSupportedException(); }
            /// <summary>
            /// An overload beside List&lt;T&gt;.Contains(T) that matches on GroupId: true if any
            /// entry has that group id, false for an empty list.
            /// </summary>
            public bool Contains(int groupid) { return this.Exists(item => item.GroupId == groupid); }
        }

        #endregion
    }
}
