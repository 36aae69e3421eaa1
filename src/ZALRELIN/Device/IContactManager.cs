/*
 * Entry point to contacts, groups, accounts, labels and the capability set, with read and
 * prepare-save sync.
 */
namespace ZALRELIN.Device
{
    public interface IContactManager : IMobileReadSync, IMobilePrepareSaveSync
    {
        IContactList Contacts { get; }
        IContactGroupList Groups { get; }
        IContactAccountList Accounts { get; }
        IContactPropertyLabelList Labels { get; }
        ContactCapacitabilities Capacitabibities { get; }
    }
}
