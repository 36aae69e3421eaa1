/*
 * Subset of DeviceConnectionStatus: Online 3 and Freeze 7, with the same values.
 */
namespace ZALRELIN.Device
{
    public enum DeviceConnectToStatus
    {
        Online = DeviceConnectionStatus.Online,
        Freeze = DeviceConnectionStatus.Freeze
    }
}
