/*
 * Serialized calendar with its id, display name and owning account fields.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class CalendarRecord : DataRecord
    {
        public int Id;
        
        public string AccountName;
        
        public string AccountType;
        
        public string Name;
    }
}
