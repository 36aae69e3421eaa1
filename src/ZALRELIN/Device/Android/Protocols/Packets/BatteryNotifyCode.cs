/*
 * Battery notification levels low, normal and ok, numbered 0 to 2.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum BatteryNotifyCode
    {
        low = 0,
        normal = 1,
        ok = 2
    }
}
