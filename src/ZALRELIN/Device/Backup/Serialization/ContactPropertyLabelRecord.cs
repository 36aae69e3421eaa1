/*
 * Serialized label for contact properties, with its name, type and kind.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class ContactPropertyLabelRecord : DataRecord
    {
        public int Id;
        public string Name;
        public string LabelName;
        public PropertyLabelType LabelType;
        public PropertyLabelKind Kind;
    }
}
