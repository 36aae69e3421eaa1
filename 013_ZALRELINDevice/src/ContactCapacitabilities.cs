using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// No member is 0, so a manager with no extra features reports a plain 0 value.
    /// </summary>
    [Flags]
    public enum ContactCapacitabilities
    {
        Groups = 0x1,
        CustomLabels = 0x2,
        MultiOrganizations = 0x4,
        MultiNickNames = 0x8,
        MultiNotes = 0x10,
        MultiDates = 0x20,
        IMLabels = 0x40,
        Readable = 0x100,
        Writeable = 0x200,
        IMProviders = 0x80
    }
}
