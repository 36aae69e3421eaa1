/*
 * Handler with an Id that receives XML reply elements through OnResponse, reports cancellation and
 * is disposable.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System;
    using System.Xml;

    public interface IPacketResponseHandler : IDisposable
    {
        string Id { get; }
        bool OnResponse(object sender, XmlElement Node);
        bool IsCancelled { get; }
    }
}
