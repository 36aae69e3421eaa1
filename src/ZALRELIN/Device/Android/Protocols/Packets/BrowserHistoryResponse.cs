/*
 * Response that carries a single count value besides the inherited paging data.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;
    public class BrowserHistoryResponse : IQResponse
    {
        public int count;
    }
}
