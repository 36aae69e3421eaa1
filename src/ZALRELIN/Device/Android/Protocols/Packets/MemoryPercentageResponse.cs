/*
 * Response carrying a single process value besides the inherited paging data.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;
    public class MemoryPercentageResponse : IQResponse
    {
        public int process;
    }
}
