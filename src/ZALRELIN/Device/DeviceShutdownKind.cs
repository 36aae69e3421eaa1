/*
 * Selects shutdown (0) or reboot (1); Restart is another name for Reboot.
 */
namespace ZALRELIN.Device
{
    public enum DeviceShutdownKind
    {
        Restart = Reboot,
        Shutdown = 0,
        Reboot = 1,
    }
}
