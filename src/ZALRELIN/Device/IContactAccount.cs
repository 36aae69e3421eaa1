/*
 * Contact account: name, type, kind, and a CanAdd flag.
 */
namespace ZALRELIN.Device
{
    public interface IContactAccount
    {
        string Name { get; }
        string Type { get; }
        AccountKind Kind { get; }
        bool CanAdd { get; }
    }
}
