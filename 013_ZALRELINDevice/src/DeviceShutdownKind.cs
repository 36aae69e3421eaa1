namespace ZALRELIN.Device
{
    public enum DeviceShutdownKind
    {
        Shutdown = 0,
        Reboot = 1,
    }
}
