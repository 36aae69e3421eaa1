/*
 * Numeric status codes for a device node: 0 is OK, 100 to 103 are device-level states, and other
 * positive numbers are separate problem codes.
 */
using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 节点状态
    /// </summary>
    public enum DeviceNodeStatus
    {
        /// <summary>
        /// NotConnected is an alias of OK (0), so a node reported as not connected compares equal
        /// to OK.
        /// </summary>
        NotConnected = OK,
        DeviceOffline = 100,
        DeviceUnauthorized = 101,
        NotSupported = 102,
        DeviceLocked = 103,
        /// <summary>
        /// Unknown is -1, so 0 stays free for OK.
        /// </summary>
        Unknown = -1,
        OK = 0,
        Installed = OK,
        NotConfured = 1,
        /// <summary>
        /// NeedReboot equals NeedRestart (14) and is marked obsolete, so using it compiles with a
        /// warning.
        /// </summary>
        [Obsolete]
        NeedReboot = NeedRestart,
        NeedRestart = 14,
        Disabled = 22,
        WillBeRemoved = 21,
        HeldForEject = 47,
        FailedInstall = 28,
        ReInstall = 18,
        DriverFailedPriorUnload = 38,
        DriverFailedLoad = 39,
        DeviceNotThere = 24,
        FailedStart = 10,
        WaitingOnDependency = 51,
        UnsignedDriver = 52,
    }
}
