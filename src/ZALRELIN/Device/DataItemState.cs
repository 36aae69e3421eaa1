/*
 * Names the states a data item can be in as five bit flags plus None, with many aliases for each.
 */
using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Bit flags, so a state may combine values, for example Added | Modified = 20.
    /// </summary>
    [Flags]
    public enum DataItemState : int
    {
        Unmodified = Unchanged,
        /// <summary>
        /// Completed is the same value as Deleted (8) and Virtual the same as Detached (1), so the
        /// two names cannot be told apart at run time.
        /// </summary>
        Completed = Deleted,
        Created = Added,
        Virtual = Detached,
        None = 0,
        Detached = 1,
        Unchanged = 2,
        Original = Unchanged,
        Saved = Unchanged,
        Added = 4,
        New = Added,
        Deleted = 8,
        Delete = Deleted,
        Modify = Modified,
        Modified = 16,
        Add = Added,
        Inserted = Added,
        Change = Modified,
        Changed = Modified,
        Updated = Modified,
        Remove = Deleted,
        Removed = Deleted,
        UnChanged = Unchanged,
        Persistent = Unchanged,
        Clean = Unchanged
    }
}
