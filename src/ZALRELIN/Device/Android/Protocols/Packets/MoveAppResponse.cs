/*
 * Response to an app move, carrying an integer retCode besides paging data.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public class MoveAppResponse : IQResponse
    {
        public int retCode;
    }
}
