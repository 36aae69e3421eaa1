/*
 * Callback type given the sender and a received packet element; WipeTask registers one with
 * PacketDispatcher.AddHandler.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System.Xml;

    public delegate void ReceivePacketHandler(object sender, XmlElement packet);
}
