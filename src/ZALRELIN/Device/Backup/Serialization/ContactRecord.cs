/*
 * Serialized contact holding name parts, picture, timestamps and one array for each kind of
 * property, each element being a nested record type. The nested types form a small hierarchy:
 * every property carries an Id, and the richer kinds add fields on top of it.
 */
using System;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class ContactRecord : DataRecord
    {
        public int Id;

        public string AccountName;

        public string AccountType;

        public string GivenName;

        public string MiddleName;

        public string FamilyName;

        public string FullName;
        public string FormalName;

        /// <summary>
        /// PictureData holds image bytes inline, while Picture is a separate string field; both are
        /// serialized.
        /// </summary>
        public byte[] PictureData;

        public string Picture;

        public string RingTone;

        public DateTime CreateTime;

        public DateTime ModifiedTime;

        public string Prefix;

        public string Suffix;
        public string GivenPronunciation;
        public string FamilyPronunciation;
        public string MiddlePronunciation;
        public bool Favorited;
        
        /// <summary>
        /// Group entries carry only an Id and a GroupId, with no group name.
        /// </summary>
        public GroupPropertyRecord[] Groups;
        public NormalPropertyRecord[] Emails;
        public NormalPropertyRecord[] PhoneNumbers;
        public IMAddressPropertyRecord[] IMAddresses;
        public AddressPropertyRecord[] Addresses;
        public OrganizationPropertyRecord[] Organizations;
        public NormalPropertyRecord[] Websites;
        public StringPropertyRecord[] NickNames;
        public StringPropertyRecord[] Notes;
        public NormalPropertyRecord[] Sips;
        public DatePropertyRecord[] Dates;

        /// <summary>
        /// Base of every nested property record, supplying the Id they all share.
        /// </summary>
        internal class PropertyRecord : DataRecord
        {
            public int Id;
        }

        internal class GroupPropertyRecord : PropertyRecord
        {
            public int GroupId;
        }

        internal class StringPropertyRecord : PropertyRecord
        {
            public string Value;
        }

        internal class NamedPropertyRecord : PropertyRecord
        {
            public string Name;
        }

        /// <summary>
        /// Used directly for emails, phone numbers, websites and SIP entries. Primary is an int,
        /// not a bool.
        /// </summary>
        internal class NormalPropertyRecord : NamedPropertyRecord
        {
            public string LabelName;
            public string Value;
            public int Primary;
        }

        /// <summary>
        /// IM addresses, addresses and organizations all extend NormalPropertyRecord, so each also
        /// has Name, LabelName, Value and Primary.
        /// </summary>
        internal class IMAddressPropertyRecord : NormalPropertyRecord
        {
            public string ServiceProvider;
        }

        internal class AddressPropertyRecord : NormalPropertyRecord
        {
            public string Country;
            public string Province;
            public string City;
            public string Street;
            public string Address;
            public string PostalCode;
            public string POBox;
            public string ExtendedData;
        }

        internal class OrganizationPropertyRecord : NormalPropertyRecord
        {
            public string Company;
            public string Department;
            public string Job;
            public string Title;
            public string Symbol;
            public string CompanyPronunciation;
            public string OfficeLocation;
        }

        /// <summary>
        /// Dates extend NamedPropertyRecord directly, so they have a Name but no LabelName or
        /// Primary, and their Value is a DateTime.
        /// </summary>
        internal class DatePropertyRecord : NamedPropertyRecord
        {
            public DateTime Value;
        }
    }
}
