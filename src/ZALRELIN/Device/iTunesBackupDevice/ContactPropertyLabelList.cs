using System;
using System.Collections.Generic;
using ContactLabelType = ZALRELIN.Device.iCloudBackup.ContactLabelType;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// The custom labels met in the backup's address book. Built-in labels are kept on the
    /// properties as the number of their ContactLabelType.
    /// </summary>
    internal class ContactPropertyLabelList : List<IContactPropertyLabel>, IContactPropertyLabelList
    {
        /// <summary>
        /// The built-in label an address-book label names ("Mobile", "HomeFAX"...), ignoring
        /// case; None for a custom one.
        /// </summary>
        public static ContactLabelType DBGetLabelType(string name)
        {
            return GetLabelType(name);
        }

        /// <summary>
        /// The built-in label a type name gives, ignoring case; Unknown for any other name.
        /// </summary>
        public static ContactLabelType GetLabelType(string type)
        {
            ContactLabelType value;
            if (Enum.TryParse(type, true, out value) && Enum.IsDefined(typeof(ContactLabelType), value))
            {
                return value;
            }
            return ContactLabelType.Unknown;
        }

        public static string GetLabelType(ContactLabelType type)
        {
            return type.ToString().ToLower();
        }

        /// <summary>
        /// The custom label of that name, added the first time it is met.
        /// </summary>
        public IContactPropertyLabel CheckAdd(string name)
        {
            IContactPropertyLabel label = Find(name, PropertyLabelType.All);
            if (label == null)
            {
                label = Add(0, name, name, PropertyLabelType.All, PropertyLabelKind.User);
            }
            return label;
        }

        public IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType type, PropertyLabelKind kind)
        {
            Label label = new Label { Id = id, LabelName = labelName, Name = dispName, LabelType = type, Kind = kind };
            Add(label);
            return label;
        }

        public IContactPropertyLabel Find(int id, PropertyLabelType type)
        {
            return Find(label => label.Id == id && label.LabelType == type);
        }

        /// <summary>
        /// A number is a label id; any other text a label name, ignoring case.
        /// </summary>
        public IContactPropertyLabel Find(string id, PropertyLabelType type)
        {
            int value;
            if (int.TryParse(id, out value))
            {
                return Find(value, type);
            }
            return Find(label => (label.LabelType & type) != 0 && string.Compare(label.LabelName, id, true) == 0);
        }

        public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
        {
            return FindAll(label => (label.LabelType & type) == type).ToArray();
        }

        private class Label : IContactPropertyLabel
        {
            public int Id { get; set; }

            public string Name { get; set; }

            public string LabelName { get; set; }

            public PropertyLabelType LabelType { get; set; }

            public PropertyLabelKind Kind { get; set; }
        }
    }
}
