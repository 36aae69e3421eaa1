/*
 * Labels for logged packet text: Error, Info, Send and Recv, numbered 0 to 3.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    public enum PacketDirection
    {
        Error = 0,
        Info = 1,
        Send = 2,
        Recv = 3
    }
}
