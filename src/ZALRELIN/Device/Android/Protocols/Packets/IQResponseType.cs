/*
 * IQ reply states in which lowercase and capitalized names are aliases: response and Response are
 * both 1.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum IQResponseType
    {
        Cancelled = 2,
        Error = 0,
        error = 0,
        response = 1,
        Response = 1,
        timeout = 3,
        cancelled = 2,
        Timeout = 3
    }
}
