/*
 * Battery charge states numbered 1 to 5; no member has the default value 0.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum BatteryStatusCode
    {
        Unknown = 1,
        Charging = 2,
        DisCharging = 3,
        NotCharging = 4,
        Full = 5
    }
}
