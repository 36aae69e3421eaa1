/*
 * Callback type given the sender and a received XML element.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System.Xml;

    public delegate void ReceiveNodeHandler(object sender, XmlElement Node);
}
