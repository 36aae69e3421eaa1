using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Single-bit values, so several actions can be combined, for example Delete | Commit = 9.
    /// </summary>
    [Flags]
    public enum DataItemAction : int
    {
        Modify = Change,
        Set = Change,
        Nothing = 0,
        Delete = 1,
        Remove = Delete,
        Removed = Delete,
        Change = 2,
        Changed = Change,
        Rollback = 4,
        Commit = 8,
        Add = 16,
        Insert = Add,
        Inserted = Add,
        Clear = 32,
        AcceptChanges = Commit,
        RejectChanges = Rollback,
        Added = Add,
        Item_ItemProperyChanged = Change
    }
}
