/*
 * Response carrying one exist flag besides the inherited paging data.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;
    public class InstalledAppResponse : IQResponse
    {
        public bool exist;
    }
}
