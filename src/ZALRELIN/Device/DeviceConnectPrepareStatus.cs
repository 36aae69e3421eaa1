/*
 * Readiness bits for a device connection: DriverOk, DeviceInterfaceOk, ServiceOk and SoftwareOk
 * are 1, 2, 4 and 8. The other names alias these or add 0x10 and 0x20.
 */
using System;

namespace ZALRELIN.Device
{
    [Flags]
    public enum DeviceConnectPrepareStatus
    {
        All = AllOk,
        OK = DriverOk,
        FileTransModeEnable = DeviceInterfaceOk,
        NeedPendingInstall = ServiceOk,
        NeedInstallToolKernel = SoftwareOk,
        None = 0x0,
        DeviceBusy = None,
        DriverOk = 0x1,
        DeviceInterfaceOk = 0x2,
        ServiceOk = 0x4,
        SoftwareOk = 0x8,
        Ready = AllOk,
        RestoreDirNoFile = 0x10,
        /// <summary>
        /// AllOk is 1|2|4|8; if 0x20 is also set, status == AllOk is false.
        /// </summary>
        AllOk = 0xF,
        DeviceOnline = AllOk,
        HealthyDriver = DriverOk,
        AdbInterface = DeviceInterfaceOk,
        Exist = ServiceOk,
        AlreadyReady = AllOk,
        NoDevice = None,
        HasPassword = 0x20,
        Normal = SoftwareOk
    }
}
