/*
 * Callback type given an IQ reply's event arguments, as SaveSmsTask passes to SendIQPacket.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public delegate void IQResponseEventHandler(object sender, IQResponseEventArgs args);
}
