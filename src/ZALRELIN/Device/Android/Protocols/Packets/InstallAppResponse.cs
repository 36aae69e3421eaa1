/*
 * Install result: the installed app described with AppResponse's entry shape, plus an unmarket
 * flag.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml.Serialization;
    public class InstallAppResponse : IQResponse
    {
        [XmlElement("installedappinfo")]
        public AppResponse.AppNode item;
        public bool unmarket;
    }
}
