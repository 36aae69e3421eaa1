/*
 * Query payload for installed-app requests in the installedappinfo namespace, built either as a
 * paged listing or as a request about one package.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    public class AppInfoQuery : IQQuery
    {
        public MediaAction action;

        [DefaultValue(false)]
        public bool issystem;

        /// <summary>
        /// Paged form: the base constructor packs pageSize into param, and isSystem is written as
        /// the issystem flag.
        /// </summary>
        public AppInfoQuery(MediaAction action, int pageSize, bool isSystem)
            : base("installedappinfo", pageSize)
        {
            this.action = action;
            this.issystem = isSystem;
        }

        [XmlElement("installedappinfo")]
        public AppNode item;

        /// <summary>
        /// Single-package form: no param is set, and item is created only when the name is
        /// non-empty.
        /// </summary>
        public AppInfoQuery(MediaAction action, string packname)
            : base("installedappinfo")
        {
            this.action = action;
            if (!string.IsNullOrEmpty(packname)) item = new AppNode(packname);
        }

        public class AppNode
        {
            public string packagename;
            [DefaultValue(0)]
            public int issystem;

            public AppNode(string packagename)
            {
                this.packagename = packagename;
            }
        }
    }
}
