/*
 * Connection states of a device, 0 to 11, with aliases: Connected and Normal are Online (3),
 * Disconnected and NotConnected are Offline (1), and Unknown is None (0).
 */
namespace ZALRELIN.Device
{
    public enum DeviceConnectionStatus : int
    {
        Located = Offline,
        Normal = Online,
        Connected = Online,
        Pending = Auth,
        NeedPermission = Password,
        LessDeviceTrustExpired = 11,
        None = 0,
        Offline = 1,
        Disconnected = Offline,
        Connecting = 2,
        Online = 3,
        Sleep = 4,
        Auth = 5,
        Password = 6,
        Freeze = 7,
        Recovery = 8,
        Unknown = None,
        AuthenticationFailed = Auth,
        Disabled = 9,
        NotConnected = Offline,
        Missing = 10
    }
}
