/*
 * Supplies account wrappers and the table of contact property labels that maps numeric label ids
 * from the device to names shown to the user. ContactAccount copies an account node and marks it
 * editable when its name contains '@'. ContactPropertyLabelList preloads fixed labels per property
 * type with localized display names, then answers lookups by numeric id, by name, or by a string
 * that may hold either. CheckAdd appends editable custom labels on demand. Every lookup scans the
 * list in insertion order, so the first matching entry wins.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using DORLAVIO.Localization;

namespace ZALRELIN.Device.Android
{
    internal class ContactAccount : IContactAccount
    {
        protected string name;
        protected string type;
        protected int sync;
        protected AccountKind kind = AccountKind.Static;

        public ContactAccount(Protocols.Packets.ContactAccountResponse.AccountNode node)
        {
            this.name = node.name;
            this.type = node.type;
            // An account name containing '@' makes the account AllowEdit; every other account,
            // including one with a null or empty name, stays Static.
            if (!String.IsNullOrEmpty(node.name) && node.name.Contains("@"))
                this.kind = AccountKind.AllowEdit;
            this.sync = node.sync;
        }

        #region IContactAccount Members

        public virtual object Clone()
        {
            // MemberwiseClone copies all four fields into a new instance, including the kind
            // decided at construction.
            ContactAccount account = (ContactAccount)this.MemberwiseClone();
            return account;
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value;}
        }

        public string Type
        {
            get { return this.type; }
            set { this.type = value;}
        }

        public int Sync
        {
            get { return this.sync; }
        }

        public AccountKind Kind
        {
            get { return this.kind; }
        }

        /// <summary>
        /// CanAdd reports true for every account, and assignments to it are ignored.
        /// </summary>
        public bool CanAdd
        {
            get { return true; }
            set { }
        }

        #endregion
    }

    internal class ContactPropertyLabelList : List<IContactPropertyLabel>, IContactPropertyLabelList, ICollection, IEnumerable
    {
        /// <summary>
        /// Ids are unique only within one PropertyLabelType: Home is 1 for phone, email, address
        /// and relation. The stored label name is the fixed English key used for name matching,
        /// while the display name comes from ML.GetText with the English text as fallback.
        /// </summary>
        public ContactPropertyLabelList()
        {
            this.Add(1, "Home", ML.GetText("INF_Home", "Home"), PropertyLabelType.PhoneNumber);
            ContactPropertyLabel label = this.Add(2, "Mobile", ML.GetText("INF_Mobile", "Mobile"), PropertyLabelType.PhoneNumber);
            // Cell shares id 2 with Mobile, so Find and GetLabelName by id 2 return Mobile, which
            // comes first, while a name lookup for "Cell" still finds this entry.
            this.Add(2, "Cell", ML.GetText("INF_Mobile", "Cell"), PropertyLabelType.PhoneNumber);
            this.Add(3, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.PhoneNumber);
            this.Add(4, "Work Fax", ML.GetText("INF_WorkFax", "Work Fax"), PropertyLabelType.PhoneNumber);
            this.Add(5, "Home Fax", ML.GetText("INF_HomeFax", "Home Fax"), PropertyLabelType.PhoneNumber);
            this.Add(6, "Pager", ML.GetText("INF_Pager", "Pager"), PropertyLabelType.PhoneNumber);
            this.Add(7, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.PhoneNumber);
            this.Add(8, "Callback", ML.GetText("INF_CallBack", "Callback"), PropertyLabelType.PhoneNumber);
            this.Add(9, "Car", ML.GetText("INF_Car", "Car"), PropertyLabelType.PhoneNumber);
            this.Add(10, "Company Main", ML.GetText("INF_CompanyMain", "Company Main"), PropertyLabelType.PhoneNumber);
            this.Add(11, "Isdn", ML.GetText("INF_Isdn", "Isdn"), PropertyLabelType.PhoneNumber);
            this.Add(12, "Main", ML.GetText("INF_Main", "Main"), PropertyLabelType.PhoneNumber);
            this.Add(13, "Other Fax", ML.GetText("INF_OtherFax", "Other Fax"), PropertyLabelType.PhoneNumber);
            this.Add(14, "Radio", ML.GetText("INF_Radio", "Radio"), PropertyLabelType.PhoneNumber);
            this.Add(15, "Telex", ML.GetText("INF_Telex", "Telex"), PropertyLabelType.PhoneNumber);
            this.Add(16, "TTY TDD", ML.GetText("INF_TTYTDD", "TTY TDD"), PropertyLabelType.PhoneNumber);
            this.Add(17, "Work Mobile", ML.GetText("INF_WorkMobile", "Work Mobile"), PropertyLabelType.PhoneNumber);
            this.Add(18, "Work Pager", ML.GetText("INF_WorkPager", "Work Pager"), PropertyLabelType.PhoneNumber);
            this.Add(19, "Assistant", ML.GetText("INF_Assistant", "Assistant"), PropertyLabelType.PhoneNumber);
            this.Add(20, "MMS", ML.GetText("INF_MMS", "MMS"), PropertyLabelType.PhoneNumber);

            this.Add(1, "Home", ML.GetText("INF_Home", "Home"), PropertyLabelType.Email);
            this.Add(2, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.Email);
            this.Add(3, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Email);
            this.Add(4, "Mobile", ML.GetText("INF_Mobile", "Mobile"), PropertyLabelType.Email);

            this.Add(0, "AIM", ML.GetText("INF_AIM", "AIM"), PropertyLabelType.Im);
            this.Add(1, "MSN", ML.GetText("INF_MSN", "MSN"), PropertyLabelType.Im);
            this.Add(2, "Yahoo", ML.GetText("INF_Yahoo", "Yahoo"), PropertyLabelType.Im);
            this.Add(3, "Skype", ML.GetText("INF_Skype", "Skype"), PropertyLabelType.Im);
            this.Add(4, "QQ", ML.GetText("INF_QQ", "QQ"), PropertyLabelType.Im);
            this.Add(5, "Google Talk", ML.GetText("INF_GoogleTalk", "Google Talk"), PropertyLabelType.Im);
            this.Add(6, "ICQ", ML.GetText("INF_ICQ", "ICQ"), PropertyLabelType.Im);
            this.Add(7, "Jabber", ML.GetText("INF_Jabber", "Jabber"), PropertyLabelType.Im);
            this.Add(8, "Netmeeting", ML.GetText("INF_Netmeeting", "Netmeeting"), PropertyLabelType.Im);

            // Event ids are not in list order: Birthday is 3 and Other is 2.
            this.Add(1, "Anniversary", ML.GetText("INF_Anniversary", "Anniversary"), PropertyLabelType.Event);
            this.Add(3, "Birthday", ML.GetText("INF_Birthday", "Birthday"), PropertyLabelType.Event);
            this.Add(2, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Event);

            this.Add(1, "Home", ML.GetText("INF_Home", "Home"), PropertyLabelType.Address);
            this.Add(2, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.Address);
            this.Add(3, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Address);

            this.Add(1, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.Organization);
            this.Add(2, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Organization);

            this.Add(1, "Home", ML.GetText("INF_Home", "Home"), PropertyLabelType.Relation);
            this.Add(2, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.Relation);
            this.Add(3, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Relation);
        }

        public ContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            ContactPropertyLabel label = new ContactPropertyLabel(id, labelName, dispName, labelType, kind);
            base.Add(label);
            return label;
        }

        IContactPropertyLabel IContactPropertyLabelList.Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            return this.Add(id, labelName, dispName, labelType, kind);
        }

        public ContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType)
        {
            // Labels added through this overload are Static; AllowEdit labels come from the
            // five-argument overload, which CheckAdd uses.
            return this.Add(id, labelName, dispName, labelType, PropertyLabelKind.Static);
        }

        public IContactPropertyLabel Find(int id, PropertyLabelType type)
        {
            foreach (IContactPropertyLabel label in this)
            {
                // The id lookup needs the label type to equal the requested type exactly, unlike
                // the name lookup, which accepts any overlap of flag bits.
                if (label.Id == id && label.LabelType == type)
                    return label;
            }
            return null;
        }

        public IContactPropertyLabel Find(string idName, PropertyLabelType type)
        {
            int value;
            // A string that parses as an integer is treated as an id; anything else is matched by
            // name among Static and AllowEdit labels. For example "2" with PhoneNumber gives
            // Mobile, and "work fax" gives Work Fax.
            if (Int32.TryParse(idName, out value))
                return this.Find(value, type);
            else
                return this.Find(idName, type, PropertyLabelKind.Static | PropertyLabelKind.AllowEdit);
        }

        public IContactPropertyLabel Find(string name, PropertyLabelType type, PropertyLabelKind kind)
        {
            foreach (IContactPropertyLabel n in this)
            {
                // Type and kind are both tested as flags, so a label matches when it shares any
                // bit with the requested type and any bit with the requested kind; the name
                // comparison ignores case.
                if (((n.LabelType & type) != 0) && ((n.Kind & kind) != 0) && 
                    String.Compare(name, n.LabelName, true) == 0)
                    return n;
            }
            return null;
        }

        public IContactPropertyLabel CheckAdd(string name, PropertyLabelType labelType)
        {
            int id = 0;
            // Empty and numeric names return null because they refer to built-in ids. A new custom
            // label gets id 0 from the failed parse, type All and kind AllowEdit, and an existing
            // editable label with the same name is reused instead of duplicated.
            if (!String.IsNullOrEmpty(name) && !Int32.TryParse(name, out id))
            {
                IContactPropertyLabel label = this.Find(name, PropertyLabelType.All, PropertyLabelKind.AllowEdit);
                if (label == null)
                {
                    label = this.Add(id, name, name, PropertyLabelType.All, PropertyLabelKind.AllowEdit);
                }
                return label;
            }
            return null;
        }

        public string GetLabelName(int id, PropertyLabelType type)
        {
            foreach (IContactPropertyLabel label in this)
            {
                if (label.Id == id && label.LabelType == type)
                    return label.Name;
            }
            return String.Empty;
        }

        public string GetLabelName(string idName, PropertyLabelType type)
        {
            int value;
            // A string that is not a number yields an empty string rather than a name lookup, and
            // so does an id with no entry of exactly this type.
            if (Int32.TryParse(idName, out value))
            {
                foreach (IContactPropertyLabel label in this)
                {
                    if (label.Id == value && label.LabelType == type)
                        return label.Name;
                }
            }
            return String.Empty;
        }

        public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
        {
            List<IContactPropertyLabel> labels = new List<IContactPropertyLabel>();
            string prev = String.Empty;
            // prev holds the last display name taken, so an entry is skipped only when its display
            // name equals that one; this drops adjacent entries that share a display text, not
            // duplicates further apart.
            foreach (IContactPropertyLabel label in this)
            {
                // A label is included only when its type contains every bit of the requested type.
                if ((label.LabelType & type) == type)
                {
                    if (label.Name != prev)
                    {
                        prev = label.Name;
                        labels.Add(label);
                    }
                }
            }
            return labels.ToArray();
        }

        #region IContactPropertyLabelList Members

        IContactPropertyLabel IContactPropertyLabelList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }

    internal class ContactPropertyLabel : IContactPropertyLabel
    {
        private int id;
        private string labelName;
        private string dispName;
        private PropertyLabelType labelType;
        private PropertyLabelKind kind;

        public ContactPropertyLabel(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            this.id = id;
            this.labelName = labelName;
            this.dispName = dispName;
            this.labelType = labelType;
            this.kind = kind;
        }

        /// <summary>
        /// ToString and Name both return the localized display name, while LabelName keeps the key
        /// used for name matching.
        /// </summary>
        public override string ToString()
        {
            return dispName;
        }

        #region IContactPropertyLabel Members

        public int Id
        {
            get { return this.id; }
        }

        public string Name
        {
            get { return this.dispName; }
        }

        public string LabelName
        {
            get { return this.labelName; }
        }

        public PropertyLabelType LabelType
        {
            get { return this.labelType; }
        }

        public PropertyLabelKind Kind
        {
            get { return this.kind; }
        }

        #endregion
    }
}
