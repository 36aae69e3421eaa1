using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Bit flags, so a state may combine values, for example Added | Modified = 20.
    /// </summary>
    [Flags]
    public enum DataItemState : int
    {
        None = 0,
        Detached = 1,
        Unchanged = 2,
        Added = 4,
        Deleted = 8,
        Modified = 16,
        Add = Added,
        Inserted = Added,
        New = Added,
        Change = Modified,
        Changed = Modified,
        Updated = Modified,
        Delete = Deleted,
        Remove = Deleted,
        Removed = Deleted,
        UnChanged = Unchanged,
        Clean = Unchanged
    }
}
