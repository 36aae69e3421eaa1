/*
 * Callback type given the event arguments of a message reply.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public delegate void MsgResponseEventHandler(object sender, MsgResponseEventArgs args);
}
