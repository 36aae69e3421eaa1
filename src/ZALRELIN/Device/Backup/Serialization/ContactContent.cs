/*
 * Root object holding the array of contact records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class ContactContent
    {
        public ContactRecord[] Contacts;
    }
}
