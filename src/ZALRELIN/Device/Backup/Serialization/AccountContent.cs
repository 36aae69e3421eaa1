/*
 * Root object holding the array of contact account records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class AccountContent
    {
        public ContactAccountRecord[] Accounts;
    }
}
