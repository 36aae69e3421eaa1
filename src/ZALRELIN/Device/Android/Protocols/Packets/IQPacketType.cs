/*
 * IQ packet kinds get (0) and set (1); SaveSmsTask sends its batch update as set.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum IQPacketType
    {
        get,
        set
    }
}
