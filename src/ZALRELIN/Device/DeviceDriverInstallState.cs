/*
 * Driver install progress; Unknow and Unknown both alias None (0), and Banned is 6.
 */
namespace ZALRELIN.Device
{
    public enum DeviceDriverInstallState
    {
        None = 0,
        Installed = 1,
        Installing = 2,
        NeedsReinstall = 3,
        FailedInstall = 4,
        FinishInstall = 5,
        Unknow = None,
        Unknown = None,
        Banned = 6
    }
}
