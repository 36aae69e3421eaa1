/*
 * Response shape for the boot-start app list: one installedappinfo element per app, each carrying
 * only its packagename, plus the paging data inherited from IQResponse.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public class AppBootResponse : IQResponse
    {
        /// <summary>
        /// 开机启动应用节点集合
        /// </summary>
        [XmlElement("installedappinfo")]
        public ApppackagenameNode[] items;

        /// <summary>
        /// 开机启动应用节点
        /// </summary>
        public class ApppackagenameNode
        {
            /// <summary>
            /// 包名
            /// </summary>
            public string packagename;

        }
    }
}
