/*
 * Account name and type an item belongs to, both settable.
 */
namespace ZALRELIN.Device
{
    public interface IAccount
    {
        string AccountName { get; set; }
        string AccountType { get; set; }
    }
}
