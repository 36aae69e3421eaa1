/*
 * Response to an uninstall, carrying an integer retCode besides paging data.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public class UninstallAppResponse : IQResponse
    {
        public int retCode;
    }
}
