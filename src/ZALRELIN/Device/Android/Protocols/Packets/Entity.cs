/*
 * Declares the contact, contact group and account payloads. Queries pair a MediaAction with one
 * node, or with a page size for a paged read; responses carry arrays of nodes as repeated
 * elements. ContactNode and its detail items inherit id, oldid and state attributes from
 * DataSubNode, so every detail row carries its own identity and update state. ContactXmlQuery is
 * the only type here that writes its contact by hand through Save instead of through the attribute
 * mapping.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    internal class ContactXmlQuery : IQQuery
    {
        const string ContactNS = "contact";
        public MediaAction action;
        /// <summary>
        /// Private and XmlIgnore, so attribute-based serialization never touches it; Save writes it
        /// instead.
        /// </summary>
        [XmlIgnore]
        Contact item;
        public ContactXmlQuery(MediaAction action, Contact item) : base(ContactNS)
        {
            this.action = action;
            this.item = item;
        }

        /// <summary>
        /// Base content is written first, then the contact serializes itself into the same element;
        /// item must not be null or the call throws NullReferenceException.
        /// </summary>
        public override void Save(XmlElement node)
        {
            base.Save(node);
            item.Serialize(node);
        }
    }
    internal class ContactQuery : IQQuery
    {
        const string ContactNS = "contact";
        public MediaAction action;
        [XmlElement(ContactNS)]
        public ContactResponse.ContactNode item;

        /// <summary>
        /// Paged read: item stays null, so no contact element is written under XmlSerializer rules,
        /// only action and the page size passed to the base.
        /// </summary>
        public ContactQuery(MediaAction action, int pageSize) : base(ContactNS,pageSize)
        {
            this.action = action;
        }
        public ContactQuery(MediaAction action, ContactResponse.ContactNode item) : base(ContactNS)
        {
            this.action = action;
            this.item = item;
        }
    }
    public class ContactResponse : IQResponse
    {
        const string ContactNS = "contact";
        [XmlElement(ContactNS)]
        public ContactNode[] items;

        /// <summary>
        /// ContactNode inherits id, oldid and state from DataSubNode, so these attributes sit
        /// alongside sourceid on the contact element.
        /// </summary>
        [XmlRoot(ContactNS)]
        public class ContactNode : DataSubNode
        {
            [XmlAttribute]
            public string sourceid;
            [DefaultValue(0)]
            public int contactid;
            /// <summary>
            /// A zero nameid is omitted from the XML, like contactid and version.
            /// </summary>
            [DefaultValue(0),XmlKeyAttribute]
            public int nameid;
            [DefaultValue(0)]
            public int version;
            public string accountname;
            public string accounttype;


            public string name;
            public string familyname;
            public string givenname;
            public string middlename;
            public string prefix;
            public string suffix;
            public string phoneticfamily;
            public string phoneticmiddle;
            public string phoneticgiven;
            public string ringtone;


            public string icondata;
            public string icon;


            [DefaultValue(0)]
            public int dirty;
            [DefaultValue(0)]
            public int stared;


            /// <summary>
            /// Each array becomes a wrapper element holding item children; two numbers give one
            /// number element with two item elements, each carrying name and primary attributes and
            /// the value as text.
            /// </summary>
            [XmlArray("number"),XmlArrayItem(ElementName = "item")]
            public ContactResponse.TextItem[] numbers;

            [XmlArray("email"), XmlArrayItem(ElementName = "item")]
            public ContactResponse.TextItem[] emails;

            [XmlArray(ElementName = "im"), XmlArrayItem(ElementName="item")]
            public ContactResponse.TextItem[] ims;
            [XmlArray(ElementName = "groups"), XmlArrayItem(ElementName = "item")]
            public ContactResponse.GroupItem[] groups;
            [XmlArray(ElementName = "address"), XmlArrayItem(ElementName = "item")]
            public ContactResponse.AddressItem[] addresses;

            [XmlArray(ElementName = "organization"), XmlArrayItem(ElementName = "item")]
            public ContactResponse.OrganizationItem[] organizations;
            [XmlArray(ElementName = "nickname"), XmlArrayItem(ElementName = "item")]
            public ContactResponse.NamelessItem[] nicknames;
            [XmlArray(ElementName = "website"), XmlArrayItem(ElementName = "item")]
            public ContactResponse.NamelessItem[] websites;
            [XmlArray(ElementName = "note"), XmlArrayItem(ElementName = "item")]
            public ContactResponse.NamelessItem[] notes;
            [XmlArray(ElementName = "date"), XmlArrayItem(ElementName = "item")]
            public ContactResponse.TextItem[] dates;
            [XmlArray(ElementName = "sip"), XmlArrayItem(ElementName = "item")]
            public ContactResponse.TextItem[] sip;
        }
        public class GroupItem : DataSubNode
        {
            /// <summary>
            /// The group id is the element text, while the inherited id, oldid and state stay
            /// attributes of the item.
            /// </summary>
            [XmlText]
            public int groupid;
        }
        public class AddressItem : DataSubNode
        {
            [XmlAttribute]
            public string name;
            public string address;
            public string street;
            public string city;
            public string province;
            public string country;
            public string postcode;
            public string pobox;
            public string neighborhood;
        }

        [XmlRoot("item")]
        public class NamelessItem : DataSubNode
        {
            [XmlText]
            public string value;
        }
        [XmlRoot("item")]
        public class TextItem : DataSubNode
        {
            [XmlAttribute]
            public string name;
            [XmlText]
            public string value;
            /// <summary>
            /// No DefaultValue here, so primary is always written, even when 0.
            /// </summary>
            [XmlAttribute]
            public int primary;
        }
        public class OrganizationItem : DataSubNode
        {
            [XmlAttribute]
            public string name;
            public string company;
            public string title;
            public string department;
            public string jobdescription;
            public string symbol;
            public string phoneticname;
            public string officelocation;
        }
    }

    /// <summary>
    /// id has no default and is always written, while an oldid of 0 and a state of None are left
    /// out, so such a row carries only its id attribute.
    /// </summary>
    public class DataSubNode
    {
        [XmlAttribute, XmlKeyAttribute]
        public int id;
        [XmlAttribute, DefaultValue(0)]
        public int oldid;
        [XmlAttribute, DefaultValue(DataUpdateState.None)]
        public DataUpdateState state;
    }
    public class ContactGroupResponse : IQResponse
    {
        [XmlElement("contactgroup")]
        public ContactGroupNode[] items;
    }

    public class ContactGroupQuery : IQQuery
    {
        const string ContactNS = "contactgroup";
        public MediaAction action;
        [XmlElement(ContactNS)]
        public ContactGroupNode item;
        public ContactGroupQuery(MediaAction action, ContactGroupNode item) : base(ContactNS)
        {
            this.action = action;
            this.item = item;
        }

    }
    public class ContactGroupNode
    {
        [XmlAttribute]
        public int id;
        [XmlAttribute, DefaultValue(0)]
        public int oldid;
        public string name;
        public string note;
        public string systemid;
        public string accountname;
        public string accounttype;
        public string sourceid;
        /// <summary>
        /// Unlike the contact fields, version and dirty have no DefaultValue and are written even
        /// when 0.
        /// </summary>
        public int version;
        public int dirty ;
    }
    public class ContactAccountResponse : IQResponse
    {
        [XmlElement("account")]
        public AccountNode[] items;
        /// <summary>
        /// Each account is one account element with name, type and sync children.
        /// </summary>
        public class AccountNode
        {
            public string name;
            public string type;
            public int sync;
        }
    }
}
