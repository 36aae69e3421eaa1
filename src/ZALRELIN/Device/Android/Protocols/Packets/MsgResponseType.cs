/*
 * Message reply states in which lowercase and capitalized names are aliases: Notify and notify are
 * both 1, Timeout and timeout are both 3.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum MsgResponseType
    {
        Cancelled = 2,
        Error = 0,
        error = 0,
        Notify = 1,
        notify = 1,
        timeout = 3,
        cancelled = 2,
        Timeout = 3
    }
}
