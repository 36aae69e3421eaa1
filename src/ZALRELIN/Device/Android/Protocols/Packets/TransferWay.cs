/*
 * Transfer directions read (0) and write (1).
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum TransferWay
    {
        read,
        write
    }
}
