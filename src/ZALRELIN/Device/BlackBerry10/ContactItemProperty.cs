/*
 * Exposes the contact's scalar fields as read-write properties that pass straight through to
 * ContactRecord fields. There is no validation and no cross-field update: setting one part of the
 * name leaves FullName and FormalName as they were.
 */
using System;

namespace ZALRELIN.Device.BlackBerry10
{
    partial class Contact
    {
        /// <summary>
        /// Manager passed to the constructor. GroupProperty.Name goes through it to resolve group
        /// names.
        /// </summary>
        public ContactManager Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Starts as the pseudo-random value that ContactRecord's constructor chose, until
        /// something assigns it.
        /// </summary>
        public Int32 Id
        {
            get { return Record.id; }
            set
            {
                Record.id = value;
            }
        }

        public String AccountName
        {
            get { return Record.accountname; }
            set
            {
                Record.accountname = value;
            }
        }

        public String AccountType
        {
            get { return Record.accounttype; }
            set
            {
                Record.accounttype = value;
            }
        }

        /// <summary>
        /// Kept in its own record field, apart from Id.
        /// </summary>
        public Int32 NameId
        {
            get { return Record.nameid; }
            set
            {
                Record.nameid = value;
            }
        }

        /// <summary>
        /// Maps to the record's first field.
        /// </summary>
        public String GivenName
        {
            get { return Record.first; }
            set
            {
                Record.first = value;
            }
        }

        /// <summary>
        /// Maps to the record's middle field.
        /// </summary>
        public String MiddleName
        {
            get { return Record.middle; }
            set
            {
                Record.middle = value;
            }
        }

        /// <summary>
        /// Maps to the record's last field.
        /// </summary>
        public String FamilyName
        {
            get { return Record.last; }
            set
            {
                Record.last = value;
            }
        }

        /// <summary>
        /// Stored on its own and not built from the name parts.
        /// </summary>
        public String FullName
        {
            get { return Record.fullName; }
            set
            {
                Record.fullName = value;
            }
        }

        public String FormalName
        {
            get { return Record.formalName; }
            set
            {
                Record.formalName = value;
            }
        }

        public String Picture
        {
            get { return Record.picture; }
            set
            {
                Record.picture = value;
            }
        }

        /// <summary>
        /// Stores and returns the array reference itself, so changes to the array's contents show
        /// through the record.
        /// </summary>
        public Byte[] PictureData
        {
            get { return Record.pictureData; }
            set
            {
                Record.pictureData = value;
            }
        }

        public String RingTone
        {
            get { return Record.ringTone; }
            set
            {
                Record.ringTone = value;
            }
        }

        /// <summary>
        /// Reads as default(DateTime), DateTime.MinValue, until it is set.
        /// </summary>
        public DateTime CreateTime
        {
            get { return Record.createTime; }
            set
            {
                Record.createTime = value;
            }
        }

        /// <summary>
        /// Not updated automatically when other properties change.
        /// </summary>
        public DateTime ModifiedTime
        {
            get { return Record.modifyTime; }
            set
            {
                Record.modifyTime = value;
            }
        }

        public String Prefix
        {
            get { return Record.prefix; }
            set
            {
                Record.prefix = value;
            }
        }

        public String Suffix
        {
            get { return Record.suffix; }
            set
            {
                Record.suffix = value;
            }
        }

        public String GivenPronunciation
        {
            get { return Record.givenPronunciation; }
            set
            {
                Record.givenPronunciation = value;
            }
        }

        public String FamilyPronunciation
        {
            get { return Record.familyPronunciation; }
            set
            {
                Record.familyPronunciation = value;
            }
        }

        public String MiddlePronunciation
        {
            get { return Record.middlePronunciation; }
            set
            {
                Record.middlePronunciation = value;
            }
        }

        public Boolean Favorited
        {
            get { return Record.favorited; }
            set
            {
                Record.favorited = value;
            }
        }
    }
}
