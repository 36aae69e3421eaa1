/*
 * Callback type given the sender and a new port number.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    public delegate void ReplacePortHandler(object sender, int newPort);
}
