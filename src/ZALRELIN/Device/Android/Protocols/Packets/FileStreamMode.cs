/*
 * Stream open modes; create (3) is numerically read (1) plus write (2).
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum FileStreamMode
    {
        create = 3,
        read = 1,
        write = 2
    }
}
