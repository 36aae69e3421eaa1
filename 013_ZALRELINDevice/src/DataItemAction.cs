using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Single-bit values, so several actions can be combined, for example Delete | Commit = 9.
    /// </summary>
    [Flags]
    public enum DataItemAction : int
    {
        Nothing = 0,
        Delete = 1,
        Change = 2,
        Rollback = 4,
        Commit = 8,
        Add = 16,
        Clear = 32,
        AcceptChanges = Commit,
        RejectChanges = Rollback,
        Insert = Add,
        Remove = Delete,
        Item_ItemProperyChanged = Change
    }
}
