/*
 * Defines the storage records behind contacts and their properties. ContactRecord holds a
 * contact's scalar fields and gives itself a pseudo-random id when constructed. The property
 * records form a hierarchy that starts at PropertyRecord's id. As a result, IM, address and
 * organization records also carry name, label name, value and primary fields, while date records
 * carry only a name and a DateTime.
 */
using System;

namespace ZALRELIN.Device.BlackBerry10
{
    internal class ContactRecord: DataRecord
    {
        public Int32 id;
        public String sourceid;
        public Int32 nameid;
        public Int32 logicid;
        public Int32 version;
        public String accountname;
        public String accounttype;

        public String fullName;
        public String first;
        public String middle;
        public String last;

        public Boolean dirty;

        public String formalName;

        public String picture;
        public Byte[] pictureData;
        public String ringTone;

        public DateTime createTime;
        public DateTime modifyTime;

        public String prefix;
        public String suffix;

        public String givenPronunciation;
        public String familyPronunciation;
        public String middlePronunciation;

        public Boolean favorited;

        /// <summary>
        /// Seeds Random from a new Guid's hash code, so records created in quick succession get
        /// different seeds. Next() returns a value from 0 up to Int32.MaxValue - 1.
        /// </summary>
        public ContactRecord()
        {
            var rnd = new Random(Guid.NewGuid().GetHashCode());
            id = rnd.Next();
        }

        /// <summary>
        /// Delegates to DataRecord.Clone and only narrows the result's type.
        /// </summary>
        public override Object Clone()
        {
            var clone = base.Clone() as ContactRecord;
            return clone;
        }
    }

    /// <summary>
    /// Base of every property record; the property classes read and write this id through their Id
    /// properties.
    /// </summary>
    internal class PropertyRecord : DataRecord
    {
        public Int32 id;
    }

    internal class GroupPropertyRecord : PropertyRecord
    {
        public Int32 groupid;
    }

    internal class StringPropertyRecord : PropertyRecord
    {
        public String value;
    }

    internal class NamedPropertyRecord : PropertyRecord
    {
        public String name;
    }

    /// <summary>
    /// Base for the IM, address and organization records. NormalProperty exposes name, value and
    /// primary, but not labelname.
    /// </summary>
    internal class NormalPropertyRecord : NamedPropertyRecord
    {
        public String labelname;
        public String value;
        public Int32 primary;
    }

    internal class IMAddressPropertyRecord : NormalPropertyRecord
    {
        public String serviceprovider;
    }

    internal class AddressPropertyRecord : NormalPropertyRecord
    {
        public String country; //国家
        public String province; //省
        public String city; //城市
        public String street; //街道
        public String address;
        public String postcode;
        public String pobox; // Post office
        public String extendeddata;
    }

    internal class OrganizationPropertyRecord : NormalPropertyRecord
    {
        public String company;
        public String department;
        public String job;
        public String title;
        public String symbol;
        public String companypronunciation;
        public String officelocation;
    }

    /// <summary>
    /// Derives from NamedPropertyRecord, not NormalPropertyRecord, so it has no label name or
    /// primary field.
    /// </summary>
    internal class DatePropertyRecord : NamedPropertyRecord
    {
        public DateTime value;
    }
}
