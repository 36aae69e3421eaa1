/*
 * Describes a property label as a read-only value. The constructor fills a
 * ContactPropertyLabelRecord, and every property only reads from it.
 */
using System;

namespace ZALRELIN.Device.BlackBerry10
{
    internal class ContactPropertyLabel : DataItem<ContactPropertyLabelRecord>, IContactPropertyLabel
    {
        /// <summary>
        /// labelName comes before name in the arguments; each goes to its own record field.
        /// </summary>
        public ContactPropertyLabel(Int32 id, String labelName, String name, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            this.Record.id = id;
            this.Record.name = name;
            this.Record.labelname = labelName;
            this.Record.labeltype = labelType;
            this.Record.kind = kind;
        }

        /// <summary>
        /// No setter: the id is fixed at construction.
        /// </summary>
        public Int32 Id
        {
            get { return Record.id; }
        }

        public string Name
        {
            get { return Record.name; }
        }

        public string LabelName
        {
            get { return Record.labelname; }
        }

        public PropertyLabelType LabelType
        {
            get { return Record.labeltype; }
        }

        public PropertyLabelKind Kind
        {
            get { return Record.kind; }
        }
    }
}
