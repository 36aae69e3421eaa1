/*
 * Serialized contact group with its id, name, note and account fields.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class ContactGroupRecord : DataRecord
    {
        public int Id;
        public string Name;
        public string Note;
        public string AccountName;
        public string AccountType;
    }
}
