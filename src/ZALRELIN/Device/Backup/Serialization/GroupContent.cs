/*
 * Root object holding the array of contact group records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class GroupContent
    {
        public ContactGroupRecord[] Groups;
    }
}
