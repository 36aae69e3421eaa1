/*
 * Message packet kinds: notify is 0 and thus the default, chat is 1.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum MsgPacketType
    {
        chat = 1,
        notify = 0
    }
}
