/*
 * Contact group; MemberCount is settable separately from the read-only Members array.
 */
namespace ZALRELIN.Device
{
    public interface IContactGroup : IDataItem, IIntIdKeyDataItem, IAccount,IMobileItemSync
    {
        string Name { get; set; }
        string Note { get; set; }
        int MemberCount { get; set; }
        IContact[] Members { get; }
    }
}
