/*
 * Callback type given one piece of log text and its PacketDirection label.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    public delegate void PacketLogHandler(string value, PacketDirection dir);
}
