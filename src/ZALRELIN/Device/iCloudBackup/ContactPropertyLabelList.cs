using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The labels of contact properties in the backup. The download brings no address book, so
    /// the list is empty, and labels can't be added.
    /// </summary>
    class ContactPropertyLabelList : List<IContactPropertyLabel>, IContactPropertyLabelList
    {
        public IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType type, PropertyLabelKind kind)
        {
            throw new NotSupportedException();
        }

        public IContactPropertyLabel Find(int id, PropertyLabelType type)
        {
            return this.Find(label => label.Id == id && label.LabelType == type);
        }

        public IContactPropertyLabel Find(string id, PropertyLabelType type)
        {
            return this.Find(label => label.Id.ToString() == id && label.LabelType == type);
        }

        public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
        {
            return this.FindAll(label => label.LabelType == type).ToArray();
        }
    }
}
