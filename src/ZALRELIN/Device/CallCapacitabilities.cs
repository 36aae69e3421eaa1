/*
 * Call features as bit flags combined with OR; bit 0x1 has no name.
 */
using System;

namespace ZALRELIN.Device
{
    [Flags]
    public enum CallCapacitabilities : int
    {
        None = 0x0,
        Call = 0x2,
        Hangup = 0x4,
        CallInNotify = 0x8,
        GetList = 0x10,
        AddNormalProperty = 0x20,
        DeleteNormalProperty = 0x40
    }
}
