/*
 * Names actions on data items, with many aliases that each share one of six bit values or Nothing.
 */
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
        /// <summary>
        /// Nothing is 0, so HasFlag(Nothing) is true for every value.
        /// </summary>
        Nothing = 0,
        Delete = 1,
        RemovingItem = Delete,
        DeleteItem = Delete,
        Remove = Delete,
        Removed = Delete,
        Change = 2,
        ChangeItem = Change,
        Changed = Change,
        Rollback = 4,
        Commit = 8,
        Add = 16,
        AddingItem = Add,
        AddItem = Add,
        Insert = Add,
        Inserted = Add,
        Clear = 32,
        ClearingItems = Clear,
        /// <summary>
        /// AcceptChanges and RejectChanges equal Commit and Rollback, so a test for Commit also
        /// matches AcceptChanges.
        /// </summary>
        AcceptChanges = Commit,
        RejectChanges = Rollback,
        Added = Add,
        Item_ItemProperyChanged = Change
    }
}
