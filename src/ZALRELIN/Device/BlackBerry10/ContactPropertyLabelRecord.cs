/*
 * Holds a property label's raw fields: id, name, label name, label type and kind.
 * ContactPropertyLabel's constructor fills them.
 */
using System;

namespace ZALRELIN.Device.BlackBerry10
{
    internal class ContactPropertyLabelRecord: DataRecord
    {
        public Int32 id;
        public String name;
        public String labelname;
        public PropertyLabelType labeltype;
        public PropertyLabelKind kind;
    }
}
