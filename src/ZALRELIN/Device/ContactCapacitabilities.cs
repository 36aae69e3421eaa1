/*
 * Lists contact features a manager may support as bit flags to be combined with |, and several
 * names alias the same bit.
 */
using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// No member is 0, so a manager with no extra features reports a plain 0 value.
    /// </summary>
    [Flags]
    public enum ContactCapacitabilities
    {
        /// <summary>
        /// These aliases point at names declared further down, which C# allows inside an enum.
        /// </summary>
        ContactDate = MultiDates,
        ContactGroup = Groups,
        ContactCreateTime = 0x4000,
        ContactModifyTime = 0x8000,
        ContactCustomRingtone = 0x10000,
        ContactPicture = 0x20000,
        ContactGroups = Groups,
        ContactNickNameMulitple = MultiNickNames,
        ContactNotesMultiple = MultiNotes,
        Groups = 0x1,
        CustomLabels = 0x2,
        MultiOrganizations = 0x4,
        MultiNickNames = 0x8,
        MultiNotes = 0x10,
        MultiDates = 0x20,
        IMLabels = 0x40,
        /// <summary>
        /// Readable and Writeable reuse 0x100 and 0x200, the same bits as GetList and AddContact,
        /// so setting one also reports the other.
        /// </summary>
        Readable = 0x100,
        Writeable = 0x200,
        IMProviders = 0x80,
        GetList = 0x100,
        AddContact = 0x200,
        DeleteContact = 0x400,
        AddNormalProperty = 0x800,
        DeleteNormalProperty = 0x1000,
        UpdateNormalProperty = 0x2000,
        /// <summary>
        /// Accounts and Edit take 0x40000 and 0x80000, the next free bits after ContactPicture.
        /// </summary>
        Accounts = 0x40000,
        Add = AddContact,
        Edit = 0x80000,
    }
}
