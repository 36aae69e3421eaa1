using System;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Errors iTunes reports while backing up an iPhone (bit flags).
    /// </summary>
    [Flags]
    public enum ITunesErrors
    {
        kITunesError_BackupPasswordRequired = 0x10,
        kITunesError_ItunesNeedTrustDeviceButNone = 0x20,
    }
}
